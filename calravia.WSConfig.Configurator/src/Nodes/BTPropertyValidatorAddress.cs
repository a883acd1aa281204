/*
 * Validates text typed into a property grid cell as a numeric address, either on its own or as one
 * end of a range whose other end is a second property. Check trims the input and rejects empty
 * text. In Single mode it parses the text as int and checks it against LowerValue..UpperValue. In
 * range mode it normalizes both ends through int parsing, checks each against the bounds and then
 * checks their order. On any failure it sets Message and returns false.
 */
using VisualHint.SmartPropertyGrid;
using calravia.common.BTValidator;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class BTPropertyValidatorAddress : PropertyValidatorBase
    {
        private ulong _lowerValue;
        private ulong _upperValue;
        private PropertyEnumerator _secondPropEnum;
        private AddressBound _addressBound;

        /// <summary>
        /// Single mode reads only this property, so SecondPropEnum stays null here.
        /// </summary>
        public BTPropertyValidatorAddress(PropertyEnumerator propEnum, ulong lowerValue, ulong upperValue)
            : base(propEnum)
        {
            LowerValue = lowerValue;
            UpperValue = upperValue;
            AddressBound = AddressBound.Single;
        }

        /// <summary>
        /// Lower and Upper modes read the other end of the range from secondPropEnum's displayed
        /// text each time Check runs, so they always see its current value.
        /// </summary>
        public BTPropertyValidatorAddress(PropertyEnumerator propEnum, ulong lowerValue, ulong upperValue, AddressBound addressbound, PropertyEnumerator secondPropEnum)
            : base(propEnum)
        {
            LowerValue = lowerValue;
            UpperValue = upperValue;
            AddressBound = addressbound;
            SecondPropEnum = secondPropEnum;
        }

        public ulong LowerValue
        {
            get { return _lowerValue; }
            set { _lowerValue = value; }
        }

        public ulong UpperValue
        {
            get { return _upperValue; }
            set { _upperValue = value; }
        }

        public PropertyEnumerator SecondPropEnum
        {
            get { return _secondPropEnum; }
            set { _secondPropEnum = value; }
        }

        public AddressBound AddressBound
        {
            get { return _addressBound; }
            set { _addressBound = value; }
        }

        public override bool Check(object value, bool modify)
        {
            if (value == null) 
                return true; // Valore non ancora assegnato

            var lowerAddress = string.Empty;
            var upperAddress = string.Empty;
            var target = (string)value;
            target = target.Trim();

            // Bounds as text, used only to fill in the error messages.
            string[] values = {LowerValue.ToString(), UpperValue.ToString()};

            if (target == string.Empty) // Non posso assegnare un valore vuoto
            {
                Message = Lang.validator_message_errorEmptyValue;
                return false;
            }

            switch (AddressBound)
            {
                case AddressBound.Single:
                    // Non-digits or values beyond int range are reported as a format error.
                    int singleAddress;
                    if (!int.TryParse(target, out singleAddress) ||
                        !Validator.CheckNumericValue(singleAddress.ToString(), LowerValue, UpperValue))
                    {
                        Message = Lang.validator_message_errorFormalAddressFormat(values[0], values[1]);
                        return false;
                    }
                    return true;
     
                case AddressBound.Lower:
                    // This value is the lower end and the other property the upper one. Both are
                    // parsed as int, so "007" is compared as "7".
                    lowerAddress = NormalizeAddress(target);
                    upperAddress = NormalizeAddress(SecondPropEnum.Property.Value.DisplayString.Trim());
                    break;

                case AddressBound.Upper:
                    lowerAddress = NormalizeAddress(SecondPropEnum.Property.Value.DisplayString.Trim());
                    upperAddress = NormalizeAddress(target);
                    break;
            }

            // Either end that does not parse as int lands here; for example, other-end text "abc"
            // becomes null and gives the range format error.
            if (lowerAddress == null || upperAddress == null)
            {
                Message = Lang.validator_message_errorFormalRangeFormat(values[0], values[1]);
                return false;
            }

            if (!Validator.CheckNumericValue(lowerAddress, LowerValue, UpperValue) ||
                !Validator.CheckNumericValue(upperAddress, LowerValue, UpperValue))
            {
                Message = Lang.validator_message_errorFormalRangeFormat(values[0], values[1]);
                return false;
            }

            // Reached only once both ends are within bounds, so an order failure gets its own
            // message rather than the range format one.
            if (!Validator.CheckIfValidInterval(lowerAddress, upperAddress))
            {
                Message = Lang.validator_message_errorFormalRange2;
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns the int's canonical text or null: " 42 " gives "42", "+5" gives "5", and "abc"
        /// or "3000000000" (beyond int range) give null.
        /// </summary>
        private static string NormalizeAddress(string text)
        {
            int parsed;
            return int.TryParse(text, out parsed) ? parsed.ToString() : null;
        }
    }
}
