/*
 * Checks an edited grid value as an email address. A null value passes. Otherwise the text is
 * trimmed, and a blank text passes only when the constructor allowed empty values. Any text that
 * Validator.CheckEmail rejects fails, and Message is set to the localized email error.
 */
using System;

using calravia.common.BTValidator;

using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class BTPropertyValidatorEmail : PropertyValidatorBase
	{
        private readonly bool _canBeEmpty;

        public BTPropertyValidatorEmail(bool canBeEmpty)
        {
	        _canBeEmpty = canBeEmpty;
        }

        public override bool Check(object value, bool modify)
		{
             if (value == null) return true;

            string prpValue = (string)value;
            prpValue = prpValue.Trim();

            // Check if empty 
            if (prpValue == string.Empty && _canBeEmpty) return true;

            if (!Validator.CheckEmail(prpValue))
            {
                Message = Lang.validator_message_errorEmail;
                return false;
            }

            return true;
        }
	}
}
