/*
 * Validates a project name entered in the property grid: null passes, while a value that trims to
 * empty or fails Validator.CheckProjectName fails and sets Message to the matching localized text.
 */
using System;
using VisualHint.SmartPropertyGrid;
using calravia.common.BTValidator;
using calravia.WSConfig.Configurator.Resources.Languages;


namespace calravia.WSConfig.Configurator.Nodes
{
	/// <summary>
	/// Checks input errors.
	/// </summary>
	internal class BTPropertyValidatorProjectName : PropertyValidatorBase
	{
		public override bool Check(object value, bool modify)
		{
			if (value == null)	// Annullato da utente
				return true;

            // Trimming first means a value made only of spaces is reported as empty rather than as
            // an invalid name.
            string str = ((string)value).Trim();
			if (str == string.Empty)
			{
				Message = Lang.validator_message_errorEmptyValue;
				return false;
			}

			if (!Validator.CheckProjectName(str))
			{
				Message = Lang.validator_message_errorProjectName;
				return false;
			}

			return true;
		}
	}
}
