/*
 * Converts between a text command frame of the form "*system#2*...##" and separate fields for
 * system, action, time in seconds, address and command type, for lights, automation and scenarios.
 * Parsing stores the text, cuts out the system code, hands the rest to one per-system parser that
 * fills the fields, and then applies a time check to set IsValid. Building reverses this:
 * GenerateValue picks a per-system writer that rewrites _value from the current fields. The plain
 * property setters change fields without rebuilding the frame or re-checking validity, so Value
 * can lag behind them until a Set* call. Fields are chained: a new system resets the action, and a
 * new action clears the time to -1.
 */
using System;
using System.Text;
using calravia.common.ResManager;

namespace calravia.Plugins.OpenCommandNitoo
{
    #region OpenCommandNitooParser Class
    /// <summary>
    /// Parses and builds the text command frames. Each Set* method updates one field and then
    /// regenerates _value, while ParseValue and the constructors go the other way.
    /// </summary>
    public class OpenCommandNitooParser : IPluginsValueParser
    {
        #region Variables
        /// <summary>
        /// Used only to word the exceptions thrown by the Parse* methods, which ParsingOperation
        /// catches and turns into an invalid state.
        /// </summary>
        private readonly TxtResourceManager RM;
        private string _value;
        /// <summary>
        /// Set only by ParsingOperation, so it describes the last parsed frame and is not updated
        /// by the Set* methods.
        /// </summary>
        private bool _isValid;
        private NitooSystem _system;
        private int _action;
        /// <summary>
        /// Seconds, with -1 meaning unset; on/off, automation and start/stop frames always parse to
        /// -1.
        /// </summary>
        private int _time;
        /// <summary>
        /// Holds only the digits of the where field; the "0#" or "#" marker is kept separately in
        /// _commandType.
        /// </summary>
        private int _address;
        private NitooCommandType _commandType;

        #endregion

        #region Properties

        /// <summary>
        /// Formats _time in seconds as HH:mm:ss, so 3725 gives 01:02:05. A negative time (unset)
        /// gives an empty string.
        /// </summary>
        public string TimeValue
        {
            get
            {
                if (_time < 0)
                {

                    return string.Empty;

                }

                // Hours are not capped at 24, so 90000 s gives 25:00:00.
                int h = _time / 3600;
                int m = (_time % 3600) / 60;
                int s = (_time % 3600) % 60;

                // PadLeft only pads to two characters, so 100 hours or more prints three hour
                // digits.
                return string.Format("{0}:{1}:{2}", h.ToString().PadLeft(2, '0'), m.ToString().PadLeft(2, '0'), s.ToString().PadLeft(2, '0'));
            }
        }

        /// <summary>
        /// The frame text, changed only by parsing and by the Set* methods.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }

        }
        /// <summary>
        /// This setter and those of Action, Time, Address and CommandType only assign the field;
        /// they skip the action reset, time clearing and frame rebuild that the Set* methods do.
        /// </summary>
        public NitooSystem System
        {
            get
            {
                return _system;
            }
            set
            {
                _system = value;
            }
        }

        public int Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        public int Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }

        public int Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        public NitooCommandType CommandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                _commandType = value;
            }
        }
        /// <summary>
        /// Only dimmer levels (non-zero multiples of 10) and scenario actions 17 and 19 carry a
        /// time.
        /// </summary>
        public bool IsTimeEnabled
        {
            get
            {
                bool isTimeEnabled = false;

                switch(_system)
                {
                    case NitooSystem.Lights:
                        // The test is only on the remainder, so lights action 50 gives true, 0 and
                        // 1 give false, and an out-of-range 110 would also give true.
                        if(_action!=0 && (_action%10)==0)
                        {
                            isTimeEnabled=true;
                            
                        }
                        break;
                    case NitooSystem.Scenarios:
                        switch(_action)
                        {
                            case 17:
                            case 19:
                                isTimeEnabled=true;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }

                return isTimeEnabled;

            }

        }

        public bool IsTimeSettedAndCorrect
        {
            get
            {
                // 13080 s is 03:38:00, the largest time accepted. A value of -1 means unset.
                return _time >= 0 && _time <= 13080;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Parsing runs at once, so a malformed string gives an object with IsValid false rather
        /// than an exception; a null string also ends invalid because the NullReferenceException
        /// from IndexOf is caught in ParsingOperation.
        /// </summary>
        public OpenCommandNitooParser(string value)
        {
            _value = value;
            RM = OpenCommandNitooUtility.RM;
            ParsingOperation();
        }

        /// <summary>
        /// Same as the constructor above, but the exception texts come from the resource manager
        /// passed in.
        /// </summary>
        public OpenCommandNitooParser(string value, TxtResourceManager rm)
        {
            _value = value;
            RM = rm;
            ParsingOperation();
        }

        /// <summary>
        /// Re-parses the source's frame text instead of copying its fields, so any changes made
        /// through the property setters are lost.
        /// </summary>
        public OpenCommandNitooParser(OpenCommandNitooParser openCommandNitooParser)
        {
            _value = openCommandNitooParser.Value;
            RM = openCommandNitooParser.RM;
            ParsingOperation();

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the same text as Value.
        /// </summary>
        public string GetStrValue
        {
            get
            {
                return _value;
            }

        }
        public void ParseValue(string value)
        {
            _value = value;
            ParsingOperation();


        }

        /// <summary>
        /// The description is just the raw frame text.
        /// </summary>
        public string GetDescription()
        {
            return GetStrValue;
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The setters never call this. Only the Set* methods rebuild _value, and an Undefined
        /// system leaves it as it was.
        /// </summary>
        private void GenerateValue()
        {

            switch (_system)
            {
                case NitooSystem.Scenarios:
                    GenerateValueForScenario();
                    break;

                case NitooSystem.Lights:
                    GenerateValueForLights();
                    break;
                case NitooSystem.Automation:
                    GenerateValueForAutomation();
                    break;
                default:
                    break;
            }
        }
        private void GenerateValueForAutomation()
        {
            // Writes the action*where layout that ParseAutomation splits on '*' into exactly two
            // parts.
            _value = String.Format("*2#2*{0}*{1}##", _action.ToString(), OpenCommandNitooUtility.GetWhereFromAddress(_address,_commandType,NitooSystem.Automation));
        }
        private void GenerateValueForLights()
        {
            // Only 0 (off) and 1 (on) use the short layout; every other action value is written in
            // the dimmer layout.
            switch(_action)
            {
                case 0:
                case 1:
                     // For action 1 this gives "*1#2*1*" followed by the where text and "##".
                     _value = String.Format("*1#2*{0}*{1}##",_action.ToString(), OpenCommandNitooUtility.GetWhereFromAddress(_address,_commandType,NitooSystem.Lights));
                    break;
                default:
                    // The dimmer frame puts the where field first, then #1, the level and the
                    // time. ParseLights expects exactly this layout with four '*' parts.
                    _value = String.Format("*#1#2*{0}*#1*{1}*{2}##", OpenCommandNitooUtility.GetWhereFromAddress(_address, _commandType, NitooSystem.Lights),_action.ToString(), OpenCommandNitooUtility.GetTimeStringForFrame(_time));
                    break;
            }
            

        }
        private void GenerateValueForScenario()
        {
            
                // Start (11) and stop (16) have no time part; every other action is written with
                // one, whether or not its time is set.
                switch (_action)
                {
                    case 11:
                    case 16:
                        _value = String.Format("*25#2*{0}*{1}##", _action.ToString(), OpenCommandNitooUtility.GetWhereFromAddress(_address, _commandType, NitooSystem.Scenarios));
                        break;
                    default:
                        // Timed scenario actions add '#time' after the action. ParseScenarios
                        // splits on '#' to read it back.
                        _value = String.Format("*25#2*{0}#{1}*{2}##", _action.ToString(), OpenCommandNitooUtility.GetTimeStringForFrame(_time), OpenCommandNitooUtility.GetWhereFromAddress(_address, _commandType, NitooSystem.Scenarios));
                        break;
                }
            
        }

        /// <summary>
        /// A system change resets the action to that system's default, which also clears the time.
        /// Scenarios are forced to Broadcast.
        /// </summary>
        public void SetSystem(NitooSystem system)
        {
            // Calling with the current system keeps the action and command type and only rebuilds
            // the frame.
            if (_system != system)
            {
                _system = system;
                // SetAction rebuilds the frame while the old command type is still set, so the
                // final GenerateValue below is what writes the frame with Broadcast for scenarios.
                SetAction(GetActionDefaultValueForSystem(_system));
                if(_system==NitooSystem.Scenarios)
                {
                    _commandType=NitooCommandType.Broadcast;
                }
            }
            GenerateValue();
        }

        public void SetTime(int time)
        {
            // There is no range check here; the 0 to 13080 limit is only applied when a frame is
            // parsed.
            _time=time;
            GenerateValue();
        }

        public void SetTime(string[] hhmmss)
        {
            // For example {"01","02","05"} gives 3725 s. A part that is not numeric throws
            // FormatException.
            SetTime(int.Parse(hhmmss[0])*3600 +int.Parse(hhmmss[1])*60+ int.Parse(hhmmss[2]));
        }

        /// <summary>
        /// A change of action clears the time to -1, because its meaning depends on the action.
        /// </summary>
        public void SetAction(int action)
        {
            // Setting the same action again keeps the current time.
            if (_action != action)
            {
                _action = action;
                // SetTime already rebuilds the frame, and the GenerateValue call below rebuilds it
                // again with the same fields.
                SetTime(-1);
            }
            GenerateValue();
        }

        public void SetCommandType(NitooCommandType commandType)
        {
            // No check that the command type suits the system; scenarios accept any value here.
            _commandType=commandType;
            GenerateValue();
        }

        public void SetAddress(int address)
        {
            // No range check here; the value is written into the frame as given.
            _address=address;
            GenerateValue();
        }
        /// <summary>
        /// Any parse failure, including a frame with no "#2*", a non-numeric field or an unknown
        /// action, clears _isValid instead of throwing. The fields already set stay partly filled.
        /// </summary>
        private void ParsingOperation()
        {
            
             try
                {
                    // Starts as valid, and each failure path below clears it.
                    _isValid=true;

                    // When "#2*" is missing this is -1, so the Substring below gets a length of -2
                    // and throws, which the catch turns into invalid.
                    int indexCharSeparatorSysActionTimeWhere = _value.IndexOf("#2*");
                    // The system is the text between the leading '*' and "#2*", so "*25#2*..."
                    // gives "25".
                    string strSystem = _value.Substring(1, indexCharSeparatorSysActionTimeWhere-1);
                    // Skips the three characters of "#2*" and removes every "##", so
                    // "*1#2*1*0#5##" leaves "1*0#5".
                    string strActionTimeWhere = _value.Substring(indexCharSeparatorSysActionTimeWhere+3).Replace("##", string.Empty);;
                    

                    // Unknown or unparsable codes come back as Undefined, which reaches the
                    // default case below.
                    _system=ParseSystem(strSystem);

                    switch(_system)
                    {
                        case NitooSystem.Automation:

                                ParseAutomation(strActionTimeWhere);
                            
                            break;
                        case NitooSystem.Lights:
                                
                                ParseLights(strActionTimeWhere);
                            
                            break;
                        case NitooSystem.Scenarios:
                                
                                ParseScenarios(strActionTimeWhere);
                            
                            break;
                        default:

                            _isValid=false;

                            break;
                    }
                   
                    //the plugin is not valid if I have a time enabled and the time is not correct
                    if (this.IsTimeEnabled)
                    {
                         // For example, scenario 17 with 13081 s is rejected, while on/off,
                         // automation and start/stop frames pass because IsTimeEnabled is false
                         // for them.
                         if (!IsTimeSettedAndCorrect)
                         {
                             _isValid = false;
                         }
                    }

                }
                catch (Exception)
                {
                    _isValid = false;
                }
        }

        private void ParseScenarios(string actionTimeWhere)
        {
            // The address follows the last "*0#". A scenario frame without it gives -1 and
            // Substring throws.
            int indexCharSeparatorWhere = actionTimeWhere.LastIndexOf("*0#");
            // The substring keeps the "*0#" marker and the next line strips it, so "17#t*0#3"
            // gives address 3 and leaves "17#t" for the action.
            string strWhere = actionTimeWhere.Substring(indexCharSeparatorWhere);
            _address = int.Parse(strWhere.Replace("*0#", string.Empty));
            string strSceActionTime = actionTimeWhere.Substring(0, indexCharSeparatorWhere);
            // One part means start or stop (11 or 16). Two parts means action#time, which is only
            // allowed for 17 and 19.
            string[] elementSceActionTime = strSceActionTime.Split('#');
            switch (elementSceActionTime.Length)
            {
                case 1:
                    //Start or Stop
                    _action = int.Parse(elementSceActionTime[0]);
                    // Start and stop never carry a time, so any earlier time is cleared.
                    _time = -1;
                    switch (_action)
                    {
                        case 11:

                            break;
                        case 16:


                            break;
                        default:

                            throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
                    }
                    break;
                case 2:
                    //Junction or seconds
                    _action = int.Parse(elementSceActionTime[0]);
                    // The second '#' part is the time; its text format is decided by
                    // GetTimeValueFromString.
                    _time = OpenCommandNitooUtility.GetTimeValueFromString(elementSceActionTime[1]);
                    switch (_action)
                    {
                        case 17:

                            break;
                        case 19:

                            break;
                        default:

                            throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
                    }

                    break;
                default:
                    throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
            }

            // Scenarios are always Broadcast, whatever the where field looked like.
            _commandType = NitooCommandType.Broadcast;
        }

        private void ParseLights(string actionTimeWhere)
        {
            string strWhere=string.Empty;
            // Two parts give action*where for on and off. Four parts give where*#1*level*time for
            // a dimmer.
            string[] elementLights = actionTimeWhere.Split('*');
            // For example "1*12" gives action 1, address 12 and command type Normal.
            if (elementLights.Length == 2)
            {
                //ON or OFF
                _time = -1;
                string strLigAction = elementLights[0];
                strWhere = elementLights[1];
                _action = int.Parse(strLigAction);
                switch (_action)
                {

                    case 0:


                        break;
                    case 1:


                        break;
                    default:

                        throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
                }
            }
            else if (elementLights.Length == 4)
            {
                //Dimmer
                string secondFrameTypeElement = elementLights[1];
                // In "12*#1*50*t" the parts are "12", "#1", "50" and "t", so the marker sits at
                // index 1 and the where field at index 0.
                if (!secondFrameTypeElement.Equals("#1"))
                {

                    throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
                }

                strWhere = elementLights[0];
                string strLigActionType = elementLights[2];
                string strTime = elementLights[3];
                _action = int.Parse(strLigActionType);
                // Only the ten levels 10, 20 and so on up to 100 are accepted; any other value
                // throws.
                switch (_action)
                {

                    case 10:



                        break;
                    case 20:


                        break;
                    case 30:


                        break;
                    case 40:


                        break;
                    case 50:


                        break;
                    case 60:


                        break;
                    case 70:


                        break;
                    case 80:


                        break;
                    case 90:


                        break;
                    case 100:


                        break;
                    default:

                        throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
                }
                // The time is read only after the level passes, so a bad level leaves the previous
                // time in _time.
                _time = OpenCommandNitooUtility.GetTimeValueFromString(strTime);
            }
            else
            {
                throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
            }

            // "0#" is checked before "#" because a broadcast where also contains '#'. A '#' alone
            // means group and plain digits mean normal.
            if (strWhere.IndexOf("0#") >= 0)
            {
                // For example "0#7" gives address 7 Broadcast, "#7" gives 7 Group and "7" gives 7
                // Normal.
                _address = int.Parse(strWhere.Replace("0#", string.Empty));
                _commandType = NitooCommandType.Broadcast;
            }
            else if (strWhere.IndexOf("#") >= 0)
            {
                _address = int.Parse(strWhere.Replace("#", string.Empty));
                _commandType = NitooCommandType.Group;
            }
            else
            {

                _address = int.Parse(strWhere);
                _commandType = NitooCommandType.Normal;

            }

        
        }

        private void ParseAutomation(string actionTimeWhere)
        {
            
            // Automation frames never carry a time.
            _time = -1;
            string[] elementAut = actionTimeWhere.Split('*');
            if (elementAut.Length != 2)
            {

                throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
            }
            string strAutAction = elementAut[0];
            string strWhere = elementAut[1];

            _action = int.Parse(strAutAction);
            // Only 0, 1 and 2 are accepted, the same three entries the automation dropdown offers.
            switch (_action)
            {
                case 0:


                    break;
                case 1:



                    break;

                //Down
                case 2:

                    break;
                default:

                    throw new calravia.common.Exceptions.BTException(RM.GetString("invalidOpen"));
            }

            // Same where-field rules as in ParseLights, with "0#" tested before a lone "#".
            if (strWhere.IndexOf("0#") >= 0)
            {
                _address = int.Parse(strWhere.Replace("0#", string.Empty));
                _commandType = NitooCommandType.Broadcast;
            }
            else if (strWhere.IndexOf("#") >= 0)
            {
                _address = int.Parse(strWhere.Replace("#", string.Empty));
                _commandType = NitooCommandType.Group;
            }
            else
            {

                _address = int.Parse(strWhere);
                _commandType = NitooCommandType.Normal;

            }
        }
        private NitooSystem ParseSystem(string system)
        {
            int sys;
            NitooSystem nitooSys;
            // Parse failures here are kept local and give Undefined, so ParsingOperation marks the
            // frame invalid through its default case instead of its catch.
            try
            {
                // Strips '#' so that "#1" from a dimmer frame parses as lights (1).
                system = system.Replace("#", string.Empty);
                sys = int.Parse(system);
                switch (sys)
                {
                    case 1:
                        nitooSys = NitooSystem.Lights;
                        break;
                    case 2:
                        nitooSys = NitooSystem.Automation;
                        break;
                    case 25:
                        nitooSys = NitooSystem.Scenarios;
                        break;
                    default:
                        nitooSys = NitooSystem.Undefined;
                        break;
                }
            }
            catch
            {
                nitooSys=NitooSystem.Undefined;
            }
            return nitooSys;

        }


        /// <summary>
        /// Default action for each system: 0 for automation and lights, 11 (start) for scenarios,
        /// and -1 otherwise.
        /// </summary>
        private int GetActionDefaultValueForSystem(NitooSystem system)
        {
            // Undefined keeps -1, so SetSystem with Undefined stores action -1, and GenerateValue
            // then leaves _value unchanged.
            int action=-1;
            switch(system)
            {
                case NitooSystem.Automation  :
                    action=OpenCommandNitooUtility.AUTOMATION_DEFAULT_ACTION;
                    break;
                case NitooSystem.Lights  :
                    action=OpenCommandNitooUtility.LIGHTS_DEFAULT_ACTION;
                    break;
                case NitooSystem.Scenarios  :
                    action=OpenCommandNitooUtility.SCENARIOS_DEFAULT_ACTION;
                    break;
                default:
                    break;
            }
            return action;
        }

        #endregion
    }
    #endregion
}
