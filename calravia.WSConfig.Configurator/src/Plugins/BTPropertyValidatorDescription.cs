namespace calravia.WSConfig.Configurator.Plugins
{
    using calravia.common.BTValidator;

    using calravia.WSConfig.Configurator.Resources.Languages;

    /// <summary>
    /// Validates the input for a generic description
    /// </summary>
    internal class BTPropertyValidatorDescription : VisualHint.SmartPropertyGrid.PropertyValidatorBase
    {
        /// <summary>
        /// When the one-argument constructor is used, min and max stay 0 and the length check is
        /// skipped.
        /// </summary>
        private readonly bool _canBeEmpty;
        private readonly int _minLength;
        private readonly int _maxLength;

        /// <summary>
        /// default constructor
        /// </summary>
        /// <param name="canBeEmpty">if yes the description can be empty</param>
        public BTPropertyValidatorDescription(bool canBeEmpty)
        {
            _canBeEmpty = canBeEmpty;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="canBeEmpty">if yes the description can be empty</param>
        /// <param name="minLength">min lenght of desription</param>
        /// <param name="maxLength">max lenght of description</param>
        public BTPropertyValidatorDescription(bool canBeEmpty, int minLength, int maxLength)
        {
            _canBeEmpty = canBeEmpty;
            _minLength = minLength;
            _maxLength = maxLength;
        }

        /// <summary>
        /// checks if the value is not a generic description
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="modify">true if a modify is done</param>
        /// <returns>true if value is correct or otherwise false</returns>
        public override bool Check(object value, bool modify)
        {
            // if no modifications are done below
            if (value == null)
            {
                return true;
            }            
                        
            // if value is empty
            string valore = (string)value;
            // All checks use the trimmed text, so "  ab  " counts as length 2. A value that is not
            // a string throws InvalidCastException at the cast.
            valore = valore.Trim();
            // Blank text passes here only when allowed; otherwise it is rejected by one of the
            // checks below.
            if (valore == string.Empty && _canBeEmpty)
            {
                return true;
            }

            // if use this validator there is a specific min and max lenght for description
            if (_minLength != 0 && _maxLength != 0)
            {
                // Both bounds are inclusive: with 1 and 15, lengths 1 to 15 pass and 16 fails.
                if (valore.Length < _minLength || valore.Length > _maxLength)
                {
                    Message = Lang.validator_message_errorDescriptionLenghtFormat(_minLength, _maxLength);
                    return false;
                }
            }

            // all generic descriptions are ok
            if (!Validator.CheckGenericDescription(valore) ||
                valore == string.Empty)
            {
                Message = Lang.validator_message_errorDescription;
                return false;
            }
            return true;
        }
    }
}
