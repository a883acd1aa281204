/*
 * Holds one IP text in one of three states (empty, the literal DHCP, or four dotted numbers) and
 * keeps a validity flag in step with it. The constructors and ParseValue set the empty and DHCP
 * flags from the text, then call ParsingOperation. ParsingOperation splits, parses and
 * range-checks the numbers through CheckValues, and stores the octets only when the text passes.
 * SetValue and SetDHCP work the other way: they change octets or the DHCP flag, GenerateValue
 * rebuilds the text from them, and that text is parsed again.
 */
using System;
using System.Windows.Forms;

using calravia.common.Exceptions;
using calravia.common.ResManager;

namespace calravia.Plugins.IPAddress
{
    public class IPAddressParser : IPluginsValueParser
    {
        /// <summary>
        /// Compared with ordinal, case-sensitive string equality, so "dhcp" is treated as ordinary
        /// text and fails parsing.
        /// </summary>
        private const string DHCP = "DHCP";

        private string _value;

        /// <summary>
        /// Octets of the last text that passed ParsingOperation or of the last SetValue calls; an
        /// invalid text leaves them unchanged, and they start at zero.
        /// </summary>
        private int _value0;
        private int _value1;
        private int _value2;
        private int _value3;

        private bool _isDHCP;

        private readonly IPType _ipType;

        private bool _isValid;

        private readonly string _defaultValue;
        private bool _isEmpty;

        /// <summary>
        /// Used for localized messages in GetDescription and in GenerateValue's error path; the
        /// reference is taken at construction and kept from then on.
        /// </summary>
        private readonly TxtResourceManager RM;

        #region ctors
        /// <summary>
        /// Takes the static resource manager of the most recently constructed IPAddressUtility.
        /// Null text is neither empty nor DHCP, so Split throws inside ParsingOperation and the
        /// parser ends invalid instead of throwing.
        /// </summary>
        public IPAddressParser(string value, IPType ipType, string defaultValue)
        {
            _value = value;

            if (value == string.Empty)
            {
                _isEmpty = true;
                _isValid = true;
            }

            if (value == DHCP)
            {
                _isDHCP = true;
                _isValid = true;
            }

            _defaultValue = defaultValue;

            _ipType = ipType;

            RM = IPAddressUtility.RM;

            ParsingOperation();
        }

        /// <summary>
        /// Same steps as the first constructor, but messages use the caller's resource manager
        /// instead of IPAddressUtility's static one.
        /// </summary>
        public IPAddressParser(string value, TxtResourceManager rm, IPType ipType, string defaultValue)
        {
            _value = value;

            if (value == string.Empty)
            {
                _isEmpty = true;
                _isValid = true;
            }

            if (value == DHCP)
            {
                _isDHCP = true;
                _isValid = true;
            }

            _defaultValue = defaultValue;

            _ipType = ipType;
            
            RM = rm;

            ParsingOperation();
        }

        /// <summary>
        /// Copies the parsed state without parsing again.
        /// </summary>
        public IPAddressParser(IPAddressParser ipAddressParser)
        {
            this._value = ipAddressParser.Value;

            this._value0 = ipAddressParser.Value0;
            this._value1 = ipAddressParser.Value1;
            this._value2 = ipAddressParser.Value2;
            this._value3 = ipAddressParser.Value3;
            this._isDHCP = ipAddressParser.IsDHCP;

            this._isValid = ipAddressParser.IsValid;

            this._isEmpty = ipAddressParser.IsEmpty;

            this._defaultValue = ipAddressParser.DefaultValue;

            // The IP type has no public getter, so the source's private field is read directly,
            // which is allowed within the same class.
            this._ipType = ipAddressParser._ipType;

            this.RM = ipAddressParser.RM;
        }
        #endregion

        #region public properties
        public string GetStrValue
        { get { return _value; } }

        public string Value
        { get { return _value; } }

        public bool IsValid
        { get { return _isValid; } }

        public int Value0
        { get { return _value0; } }
        public int Value1
        { get { return _value1; } }
        public int Value2
        { get { return _value2; } }
        public int Value3
        { get { return _value3; } }

        public bool IsDHCP
        { get { return _isDHCP; } }

        public string DefaultValue
        { get { return _defaultValue; } }

        public bool IsEmpty
        {
            get { return _isEmpty; }
            // Setting true clears the text; setting false keeps it, so an empty text then fails
            // parsing (one part after splitting) until new text or octets arrive. Either way the
            // text is parsed again so IsValid follows.
            set
            {
                _isEmpty = value;
                _value = value ? string.Empty : _value;
                ParsingOperation();
            }
        }
        #endregion


        #region public operation methods
        public void SetDHCP(bool isDHCP)
        {
            _isDHCP = isDHCP;

            GenerateValue();
        }

        public void SetValue(int index, int value)
        {
            IsEmpty = false;

            switch (index)
            {
                case 0:
                    _value0 = value;
                    break;
                case 1:
                    _value1 = value;
                    break;
                case 2:
                    _value2 = value;
                    break;
                case 3:
                    _value3 = value;
                    break;
                default:
                    return;
            }

            GenerateValue();
        }

        /// <summary>
        /// The empty and DHCP flags are set from the new text as the constructors do, then the
        /// text is checked.
        /// </summary>
        public void ParseValue(string value)
        {
            _value = value;
            _isEmpty = value == string.Empty;
            _isDHCP = value == DHCP;

            ParsingOperation();
        }

        /// <summary>
        /// An invalid state gives the text under key unValid, DHCP gives the literal, otherwise the
        /// stored text, which is empty for an empty parser. Failures other than BTException are
        /// logged and rethrown wrapped in one.
        /// </summary>
        public string GetDescription()
        {
            try
            {
                if (!_isValid)
                    return RM.GetString("unValid");

                if (!_isDHCP)
                    return _value;
                else
                    return DHCP;
            }
            catch (Exception ex)
            {
                IPAddressUtility.LogException("[IPAddressParser][GetDescription]", ex);

                if (ex is BTException)
                    throw;
                else
                    throw new BTException(RM.GetString("cantGeneratePlugin"), ex);
            }
        }
        #endregion

        #region private methods

        #region ParsingOperation
        /// <summary>
        /// Resets validity to true, then checks only text that is neither empty nor DHCP. Example:
        /// "10.0.0" splits into three parts and is invalid at once; "a.b.c.d" makes int.Parse throw
        /// and the catch marks it invalid; four numeric parts go on to CheckValues. Octets are
        /// written only after every check passes, so a failed text never leaves a half-updated set.
        /// </summary>
        private void ParsingOperation()
        {
            try
            {

                // Empty and DHCP are valid; any other text is checked in this branch.
                _isValid = true;
                if ((!_isDHCP) && (!_isEmpty))
                {
                    string[] values = Value.Split('.');

                    if (values.Length != 4)
                    {
                        _isValid = false;
                        return;
                    }

                    int value0 = int.Parse(values[0]);
                    int value1 = int.Parse(values[1]);
                    int value2 = int.Parse(values[2]);
                    int value3 = int.Parse(values[3]);

                    // IsEmpty is false inside this branch, so the type-specific range check always
                    // runs here.
                    if (!CheckValues(values, _ipType, this.IsEmpty))
                    {
                        _isValid = false;
                        return;
                    }

                    _value0 = value0;
                    _value1 = value1;
                    _value2 = value2;
                    _value3 = value3;
                }
            }
            catch
            {
                _isValid = false;
            }
        }
        #endregion

        #region GenerateValue
        private void GenerateValue()
        {
            try
            {
                if (_isEmpty)
                { _value = string.Empty; }

                if (!_isDHCP)
                    _value = string.Format("{0}.{1}.{2}.{3}", _value0, _value1, _value2, _value3);
                else
                    _value = DHCP;

                ParsingOperation();
            }
            catch (Exception ex)
            {
                IPAddressUtility.LogException("[IPAddressParser][GenerateValue]", ex);

                if (ex is BTException)
                    throw;
                else
                    throw new BTException(RM.GetString("cantGeneratePlugin"), ex);
            }
        }
        #endregion

        #region CheckValues
        /// <summary>
        /// Expects at least four entries. The empty flag short-circuits to true; otherwise each
        /// part is tested against the bounds passed to PluginsUtility.CheckNumericValue and any
        /// single failure returns false. An IP type outside the two cases skips all checks and
        /// returns true.
        /// </summary>
        internal static bool CheckValues(string[] values, IPType ipType, bool isEmpty)
        {
            if (isEmpty)
                return true;

            switch (ipType)
            {
                case IPType.classicIP:
                    if (
                            !PluginsUtility.CheckNumericValue(values[0], 1, 255, false) //Value0 can't be 0
                            || !PluginsUtility.CheckNumericValue(values[1], 0, 255, false)
                            || !PluginsUtility.CheckNumericValue(values[2], 0, 255, false)
                            || !PluginsUtility.CheckNumericValue(values[3], 1, 254, false) //Value3 can't be 0, 255
                            )
                        return false;
                    break;

                case IPType.mask:
                    if (       !PluginsUtility.CheckNumericValue(values[0], 0, 255, false)
                            || !PluginsUtility.CheckNumericValue(values[1], 0, 255, false)
                            || !PluginsUtility.CheckNumericValue(values[2], 0, 255, false)
                            || !PluginsUtility.CheckNumericValue(values[3], 0, 255, false))
                        return false;
                    break;
            }
            return true;
        }
        #endregion
        #endregion
    }
}
