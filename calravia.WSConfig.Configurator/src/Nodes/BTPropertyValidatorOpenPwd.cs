/*
 * Accepts a null value, and otherwise only a trimmed string of 5 to 9 digits, setting Message to
 * say why when it refuses one.
 */
using VisualHint.SmartPropertyGrid;
using calravia.common.BTValidator;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
	/// <summary>
	/// Grid validator for the OPEN password: 5 to 9 digits, as the nine-digit mask allows.
	/// </summary>
	internal class BTPropertyValidatorOpenPwd : PropertyValidatorBase
	{
		private const int _minLength = 5;
		private const int _maxLength = 9;

		public override bool Check(object value, bool modify)
		{
			if (value == null)
				return true;

			string str = ((string)value).Trim();
			if (str == string.Empty)
			{
				Message = Lang.validator_message_errorEmptyValue;
				return false;
			}

			// The pattern reads ^\d{5,9}$: " 12345 " passes after trimming, while "1234" and
			// "12a45" fail.
			if (!Validator.CheckRegex(str, @"^\d{" + _minLength + "," + _maxLength + "}$"))
			{
				Message = Lang.validator_message_errorDescriptionLenghtFormat(_minLength, _maxLength);
				return false;
			}

			return true;
		}
	}
}
