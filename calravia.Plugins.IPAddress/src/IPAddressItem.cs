/*
 * Wraps one IPAddressParser in a plugin item; ValueParser casts the stored base parser back,
 * giving null if it holds another parser type.
 */
namespace calravia.Plugins.IPAddress
{
    class IPAddressItem : PluginsItem
    {
        #region ctors
        internal IPAddressItem(IPAddressParser valueParser) 
            : base(valueParser) { }
        #endregion

        #region internal properties
        internal IPAddressParser ValueParser
        {
            get { return this.PluginsValueParser as IPAddressParser; }
            set { this.PluginsValueParser = value; }
        }
        #endregion
    }
}
