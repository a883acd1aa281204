using System;
using calravia.common.Exceptions;
using calravia.common.ResManager;

namespace calravia.Plugins.CondTime
{
	/// <summary>
	/// Summary description for CondTimeParser.
	/// </summary>
	internal class CondTimeParser : IPluginsValueParser
	{
		/// <summary>
		///  The CondTimeParser constructor
		/// </summary>
		/// <param name="value">The time with the format HH:mm:ss</param>
		public CondTimeParser(string value)
		{
			// First tries the text as a date or time string such as "14:30:00"; when that fails,
			// the text is read as a count of seconds and converted to an h:m:s string before a
			// second try.
			_isValid = DateTime.TryParse(value,out _value);

			// se la prima stringa non è un valore valido tenta di vedere la seconda forma
			if(!this.IsValid)
				_isValid = DateTime.TryParse(SecondsToDTStr(value),out _value);

			if(_isValid)
				ParsingOperation();

		}

		/// <summary>
		///  The CondTimeParser constructor
		/// </summary>
		/// <param name="condTimeParser">The CondTimeParser object to copy into the new object</param>
		public CondTimeParser(CondTimeParser condTimeParser)
		{
			// Copies every field, so later changes to the source parser do not affect this one.
			_hour = condTimeParser.Hour;
			_min = condTimeParser.Min;
			_sec = condTimeParser.Sec;
			_value = condTimeParser.Value;
			_isValid = condTimeParser.IsValid;
		}

		#region PROPERTIES
		//-----------------------------------------------------------------
		//---------------------   PROPERTIES   ----------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// Gets the validity of the parsed value
		/// </summary>
		public bool IsValid
		{
			get
			{
				return _isValid;
			}
		}

		/// <summary>
		/// Gets the parsed value
		/// </summary>
		public DateTime Value
		{
			get
			{
				return _value;
			}
		}

		/// <summary>
		/// Gets the parsed value as a number of seconds
		/// </summary>
		public string GetStrValue
		{
			get
			{
				return GetSecondsValue();
			}
		}

		/// <summary>
		/// Gets the hour variable
		/// </summary>
		public int Hour
		{
			get
			{
				return _hour;
			}
		}

		/// <summary>
		/// Gets the minutes variable
		/// </summary>
		public int Min
		{
			get
			{
				return _min;
			}
		}

		/// <summary>
		/// Gets the seconds variable
		/// </summary>
		public int Sec
		{
			get
			{
				return _sec;
			}
		}

		//-----------------------------------------------------------------
		//-----------------   END PROPERTIES  -----------------------------
		//-----------------------------------------------------------------
		#endregion

		#region PUBLIC METHODS
		/// <summary>
		/// Parses the value
		/// </summary>
		public void ParseValue(string value)
		{
			// Unlike the string constructor, this accepts only a date or time string and has no
			// seconds fallback.
			_isValid = DateTime.TryParse(value,out _value);
			if(_isValid)
				ParsingOperation();
		}

		/// <summary>
		/// Gets the description to be shown
		/// </summary>
		public string GetDescription()
		{
			try
			{
				// An invalid value returns a localized text instead of a time, so callers cannot
				// tell the two apart by format.
				if(!_isValid)
				{
						return CondTimeUtility.RM.GetString("unValid");
				
				}
				// The description is always hh:mm:ss, whatever visualization or return format the
				// utility uses.
				return string.Format("{0}:{1}:{2}",_value.Hour.ToString().PadLeft(2,'0'),_value.Minute.ToString().PadLeft(2,'0'),_value.Second.ToString().PadLeft(2,'0'));
			}
			catch(Exception ex)
			{
				CondTimeUtility.LogException("[CondTimeParser][GetDescription]",ex);
				if(ex is BTException)
					throw;
				else
					throw new BTException(CondTimeUtility.RM.GetString("cantGeneratePlugin"),ex);
			}


		}
		
		//-----------------------------------------------------------------
		//-------------------   END PUBLIC METHODS  -----------------------
		//-----------------------------------------------------------------
		#endregion

		#region PRIVATE METHODS
		//-----------------------------------------------------------------
		//---------------------   PRIVATE METHODS   -----------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// ParsingOperation - do all the operation for parsing the string
		/// </summary>
		private void ParsingOperation()
		{
			try
			{
				// Only called after a successful TryParse, so the value is already known to be
				// good.
				_isValid=true;
				_hour = _value.Hour;
				_min = _value.Minute;
				_sec = _value.Second;
			}
			catch
			{
				_isValid=false;
			}
		}

		/// <summary>
		/// Convert the Second Value to DateTime Value
		/// </summary>
		/// <param name="secValue">The string with the second value</param>
		/// <returns>An empty string if it cant manage the conversion, else the DateTime string</returns>
		private string SecondsToDTStr(string secValue)
		{
			try
			{
				double minutes, seconds, hour;
				// Throws for text that is not a number, so the catch below returns an empty string
				// and the second TryParse then fails, leaving the parser invalid.
				double s = double.Parse(secValue);
				// Example: 3725 seconds gives 62 whole minutes and 5 seconds, then 1 hour and 2
				// minutes, so the result is "1:2:5".
				double totalMinutes = Math.Truncate(s/60.0);
				seconds = s%60.0;

				// Hours are not reduced modulo 24, so 86400 seconds or more gives an hour of 24 or
				// more, which DateTime.TryParse rejects.
				hour = Math.Truncate(totalMinutes/60.0);
				minutes = totalMinutes%60.0;
			
				return String.Format("{0}:{1}:{2}",hour, minutes, seconds);
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the seconds value 
		/// </summary>
		/// <returns>The Seconds string</returns>
		private string GetSecondsValue()
		{
			// Inverse of SecondsToDTStr: 1 hour, 2 minutes and 5 seconds gives 3600 + 120 + 5 =
			// 3725.
			return ((_hour*3600)+(_min*60)+_sec).ToString();
		}

		/// <summary>
		/// Gets the seconds value 
		/// </summary>
		/// <returns>The Seconds string</returns>
		public static string GetSecondsValue(string dtstr)
		{
			DateTime DTobj;
			// The TryParse result is ignored: unparsable text leaves DateTime.MinValue, whose time
			// of day is midnight, so the result is "0" rather than an error.
			DateTime.TryParse(dtstr,out DTobj);
			return ((DTobj.Hour*3600)+(DTobj.Minute*60)+DTobj.Second).ToString();
		}

		//-----------------------------------------------------------------
		//-------------------   END PRIVATE METHODS  ----------------------
		//-----------------------------------------------------------------
		#endregion

		#region PRIVATE FIELDS
		//-----------------------------------------------------------------
		//---------------------   PRIVATE FIELDS   ------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// The number of hours
		/// </summary>
		private int _hour;

		/// <summary>
		/// The number of minutes
		/// </summary>
		private int _min;

		/// <summary>
		/// The number of seconds
		/// </summary>
		private int _sec;

		/// <summary>
		/// The time passed as a string parameter
		/// </summary>
		private DateTime _value;

		/// <summary>
		/// Validity of the Time passed as parameter
		/// </summary>
		private bool _isValid;

		//-----------------------------------------------------------------
		//-------------------   END PRIVATE FIELDS  -----------------------
		//-----------------------------------------------------------------
		#endregion
	}
}
