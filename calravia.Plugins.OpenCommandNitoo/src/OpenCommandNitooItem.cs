/*
 * Wraps an OpenCommandNitooParser as a PluginsItem, keeping it in the base class's
 * PluginsValueParser slot.
 */
namespace calravia.Plugins.OpenCommandNitoo
{
    #region OpenCommandNitooItem Class
    class OpenCommandNitooItem : PluginsItem
    {
        #region Constructors

        internal OpenCommandNitooItem(OpenCommandNitooParser valueParser)
            : base(valueParser)
        {
        }


        #endregion

        #region Internal Properties

        internal OpenCommandNitooParser ValueParser
        {
            get
            {
                // The as cast yields null if the base slot holds a parser of another type.
                return base.PluginsValueParser as OpenCommandNitooParser;
            }
            set
            {
                base.PluginsValueParser = value;

            }
        }

        #endregion


    }
    #endregion
}
