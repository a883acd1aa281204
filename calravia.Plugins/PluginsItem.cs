namespace calravia.Plugins
{
    /// <summary>
    /// Parses, describes and validates the text of one plug-in value.
    /// </summary>
    public interface IPluginsValueParser
    {
        bool IsValid { get; }

        string GetStrValue { get; }

        void ParseValue(string value);

        string GetDescription();
    }

    /// <summary>
    /// One value of a plug-in's item list, held by its parser.
    /// </summary>
    public class PluginsItem
    {
        public PluginsItem(IPluginsValueParser valueParser)
        {
            PluginsValueParser = valueParser;
        }

        protected IPluginsValueParser PluginsValueParser { get; set; }
    }
}
