/*
 * Holds one open frame command string of the form *who*what*where## and keeps it in step with its
 * three parts. The two string constructors and ParseValue split the full value into who, what and
 * where and set IsValid. The three setters go the other way: GenerateValue rebuilds the full
 * string from the parts and then parses it again, so parts, value and IsValid are refreshed
 * together after each change. The copy constructor takes the parts and IsValid as they are,
 * without parsing. GetDescription turns a valid command into localized text and uses
 * AutomationAddressUtility to describe the where part.
 */
using System;
using System.Collections;
using System.Resources;
using calravia.common.ResManager;
using calravia.Plugins.AutomationAddress;
using calravia.common.Exceptions;

namespace calravia.Plugins.OpenFrame
{
    /// <summary>
    /// Value parser part of plugins - handle string values with logical operations
    /// </summary>
    public class OpenFrameParser : IPluginsValueParser
    {
        //*who*what*where##
        private string _who;
        private string _where;
        private string _what;
        private string _value;
        private bool _isValid;
        /// <summary>
        /// Not used in parsing; it is only passed on to AutomationAddressUtility when the address
        /// is described.
        /// </summary>
        private bool _isEvoluted;
        /// <summary>
        /// Supplies the invalid and error messages; the first constructor takes the plugin-wide
        /// manager from OpenFrameUtility, the copy constructor shares the source's.
        /// </summary>
        private readonly BTResourceManager RM;

        /// <summary>
        /// Constructor for OpenFrameParser
        /// </summary>
        /// <param name="value">String value</param>
        public OpenFrameParser(string value, bool isEvoluted)
        {
            _value = value;
            _isEvoluted = isEvoluted;
            RM = OpenFrameUtility.RM;
            // Parsing runs after _value is set, because it splits the Value property.
            ParsingOperation();
        }

        /// <summary>
        /// Constructor for OpenFrameParser
        /// </summary>
        /// <param name="value">String value</param>
        public OpenFrameParser(string value, BTResourceManager rm, bool isEvoluted)
        {
            _value = value;
            RM = rm;
            _isEvoluted = isEvoluted;
            ParsingOperation();
        }

        /// <summary>
        /// Constructor for OpenFrameParser
        /// </summary>
        /// <param name="OpenFrameParser">OpenFrameParser class</param>
        public OpenFrameParser(OpenFrameParser OpenFrameParser, bool isEvoluted)
        {
            // The parts and IsValid are copied from the source without parsing again; only
            // isEvoluted comes from the argument.
            _who = OpenFrameParser.Who;
            _what = OpenFrameParser.What;
            _where = OpenFrameParser.Where;
            _value = OpenFrameParser.Value;
            _isValid = OpenFrameParser.IsValid;
            _isEvoluted = isEvoluted;
            RM = OpenFrameParser.RM;
        }

        /// <summary>
        /// Who
        /// </summary>
        public string Who
        {
            get
            {
                return _who;
            }
        }

        /// <summary>
        /// What
        /// </summary>
        public string What
        {
            get
            {
                return _what;
            }
        }

        /// <summary>
        /// Where
        /// </summary>
        public string Where
        {
            get
            {
                return _where;
            }
        }

        /// <summary>
        /// True if string is x
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
        }

        /// <summary>
        /// Gets string value
        /// </summary>
        public string GetStrValue
        {
            // Returns the same full string as Value.
            get
            {
                return _value;
            }
        }

        /// <summary>
        /// Who
        /// </summary>
        /// <param name="who">Who</param>
        public void SetWho(string who)
        {
            _who = who;
            // Regenerating re-parses the value, so a part that contains '*' splits into more than
            // four pieces and makes IsValid false.
            GenerateValue();
        }

        /// <summary>
        /// What
        /// </summary>
        /// <param name="what">What</param>
        public void SetWhat(string what)
        {
            _what = what;
            GenerateValue();
        }

        /// <summary>
        /// Where
        /// </summary>
        /// <param name="where">Where</param>
        public void SetWhere(string where)
        {
            _where = where;
            GenerateValue();
        }

        /// <summary>
        /// An unparseable string sets IsValid false but keeps the previous who, what and where,
        /// because the parse returns before assigning them.
        /// </summary>
        public void ParseValue(string value)
        {
            _value = value;
            ParsingOperation();
        }

        /// <summary>
        /// Gets readable description string
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            try
            {
                // Returning here also keeps an invalid command away from the int.Parse of who
                // below, which would throw on a missing value.
                if (!_isValid)
                    return RM.GetString("unValid");
                //Parse Where
                AutomationAddressUtility automationAddress = new AutomationAddressUtility(
                    OpenFrameUtility.Lang,
                    false,
                    1,
                    AddressType.OPEN,
                    int.Parse(_who) == 0 ? true : false,
                    false,
                    _isEvoluted);
                // The address dialog takes its values as a one-element list holding where; the
                // fifth constructor argument above is true only when who is 0.
                ArrayList strList = new ArrayList();
                strList.Add(_where);
                automationAddress.SetValues(strList);
                // With no custom Description the text is "commandType: what - address: address
                // text"; otherwise the custom format gets what as {0} and the address text as {1}.
                return String.IsNullOrEmpty(OpenFrameUtility.Description) ?
                                  string.Format("{0}: {1} - {2}: {3}",
                                                OpenFrameUtility.RM.GetString("commandType"), _what,
                                                OpenFrameUtility.RM.GetString("address"), automationAddress.GetDescription()) :
                                  string.Format(OpenFrameUtility.Description,
                                                    _what,
                                                    automationAddress.GetDescription()
                                                  );
            }
            catch (Exception exc)
            {
                // BTExceptions pass through unchanged; anything else is logged and wrapped in a
                // BTException carrying the localized cantGeneratePlugin message.
                OpenFrameUtility.LogException("[OpenFrameParser][GetDescription]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(RM.GetString("cantGeneratePlugin"), exc);
            }
        }
        #region Private Methods (2)

        /// <summary>
        /// Parsing operation based on full value
        /// </summary>
        private void ParsingOperation()
        {
            try
            {
                // Example: "*1*0*12##" splits into "", "1", "0", "12##"; the leading '*' yields
                // the empty first piece, so a well formed value gives exactly four pieces.
                string[] tmpOFString = Value.Split('*');
                _isValid = true;
                if (tmpOFString.Length != 4)
                {
                    _isValid = false;
                    return;
                }
                _who = tmpOFString[1];
                _what = tmpOFString[2];
                // Drops the trailing "##", so "12##" becomes "12"; a last piece shorter than two
                // characters makes Substring throw, which the catch turns into IsValid false.
                _where = tmpOFString[3].Substring(0, tmpOFString[3].Length - 2);
            }
            catch
            {
                // Any exception, a null Value included, marks the command invalid instead of
                // propagating.
                _isValid = false;
            }
        }

        private void GenerateValue()
        {
            try
            {
                // Example: who 1, what 0#255 and where 12 give "*1*0#255*12##", which parses back
                // into the same parts.
                _value = string.Format("*{0}*{1}*{2}##",
                                       _who, _what, _where);
                ParsingOperation();
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[OpenFrameParser][GenerateValue]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        #endregion Private Methods
    }
}
