using System;


namespace calravia.Plugins.CondTime
{
	/// <summary>
	/// Summary description for CondTimeItem.
	/// </summary>
	internal class CondTimeItem : PluginsItem
	{
		/// <summary>
		/// Object constructor 
		/// </summary>
		internal CondTimeItem(CondTimeParser valueParser) : base(valueParser)
		{
		}

		/// <summary>
		/// Gets the time variable
		/// </summary>
		internal CondTimeParser ValueParser
		{
			get
			{
				// Returns null when the stored parser is not a CondTimeParser.
				return PluginsValueParser as CondTimeParser;
			}
			set
			{
				PluginsValueParser = value;
			}
		}
	}
}
