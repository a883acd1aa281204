/*
 * Wraps an OpenFrameParser as a plugin item, with ValueParser giving typed access to the parser
 * the base class stores.
 */
using calravia.common.Logging;

namespace calravia.Plugins.OpenFrame
{
	internal class OpenFrameItem : PluginsItem
	{
		internal OpenFrameItem( OpenFrameParser valueParser ) : base ( valueParser )
		{
		}

		internal OpenFrameParser ValueParser
		{
			get
			{
				return PluginsValueParser as OpenFrameParser;
			}
			set
			{
				PluginsValueParser = value;
			}
		}
	}
}
