using System.Globalization;
using System.Resources;

namespace calravia.Plugins.CondTime
{
	using calravia.common.ResManager;

	/// <summary>
	/// Summary description for CondTimeResManager.
	/// </summary>
	public class CondTimeResManager 
	{
		/// <summary>
		/// The constructor of CondTimeResManager class
		/// </summary>
		/// <param name="rm">The resource manager</param>
		/// <param name="mode">The Timer or Delay mode</param>
		public CondTimeResManager(TxtResourceManager rm, Mode mode)
		{
			// An unknown mode leaves the prefix empty, so resource keys are looked up without a
			// prefix.
			_rm = rm;
			_mode = mode;

			switch(_mode)
			{
				case Mode.Delay:
				{
					_prefix = "condDelay.";
					break;
				}
				case Mode.Hour:
				{
					_prefix = "condHour.";
					break;
				}
			}

		}

		/// <summary>
		/// Gets a resource with the current culture
		/// </summary>
		/// <param name="val">The value to search in the resource file</param>
		/// <returns>The resourced string</returns>
		public string GetString(string val)
		{
			// Example: in Delay mode "clock" becomes the key "condDelay.clock".
			return _rm.GetString(_prefix + val);
		}

		/// <summary>
		/// Gets a resource with a specific culture
		/// </summary>
		/// <param name="name">The value to search in the resource file</param>
		/// <param name="culture">The culture to search in the resource file</param>
		/// <returns>The resourced string</returns>
		public string GetString(string name, CultureInfo culture)
		{
			return _rm.GetString(_prefix + name, culture);
		}

		/// <summary>
		/// Gets the current Mode
		/// </summary>
		public Mode PluginMode
		{
			get
			{
				return _mode;
			}
			set
			{
				// Changing the mode here does not change the prefix, which is fixed by the
				// constructor.
				_mode = value;
			}
		}

		/// <summary>
		/// The ResourceManager variable
		/// </summary>
		private TxtResourceManager _rm=null;

		/// <summary>
		/// The current mode variable
		/// </summary>
		private Mode _mode = Mode.Hour;

		/// <summary>
		/// The prefix to use when asking for a resource
		/// </summary>
		private string _prefix=string.Empty;
	}
}
