/*
 * Parses and rebuilds a textual automation address: the text is split on '#' into a level-3 form
 * (one token, or '#' plus a group number) or a level-4 form (address, "4", interface). The allowed
 * ranges depend on the address type and on the point-to-point and evoluted flags. Each constructor
 * except the copy one stores the text and flags, then runs ParsingOperation. That method checks
 * the text through ParseAddress and ParseInterface and stores the numeric parts and level only if
 * every check passes. The setters change one part and call GenerateValue, which rebuilds Value
 * from the stored parts and leaves IsValid as the last parse set it, and GetDescription turns the
 * stored parts into resource text.
 */
using System;
using calravia.common.ResManager;
using calravia.common.Exceptions;

namespace calravia.Plugins.AutomationAddress
{
    /// <summary>
    /// Classe di utility per la gestione del plugin AutomationAddress
    /// </summary>
    public class AutomationAddressParser : IPluginsValueParser
    {

        /// <summary>
        /// Kind of address found by parsing: Numeric (A and PL), GEN, AMB or GR; ParsingOperation
        /// starts from Undefined.
        /// </summary>
        private AAutoType _aAutoType;
        /// <summary>
        /// For GEN, AMB and GR addresses ParsingOperation stores A as 0, because it parses an empty
        /// string; GenerateValue later sets it to 1.
        /// </summary>
        private int _a;
        private int _pl;
        /// <summary>
        /// Holds 3 or 4 after a successful parse; on a new instance whose parse failed it stays 0,
        /// and GenerateValue then leaves Value unchanged.
        /// </summary>
        private int _liv;
        /// <summary>
        /// Interface digits matter only at level 4; GenerateValue resets them to 0 and 1 for
        /// level-3 addresses.
        /// </summary>
        private int _i1;
        private int _i2;
        /// <summary>
        /// Fixed at construction, these flags choose the numeric ranges in ParsingOperation and the
        /// two-digit padding in GenerateValue.
        /// </summary>
        private readonly bool _isPointToPoint;
        private readonly AddressType _addressType;
        /// <summary>
        /// Current address text; replaced by ParseValue and rewritten by GenerateValue.
        /// </summary>
        private string _value;
        /// <summary>
        /// True only when the last parse passed every check; the setters never change it.
        /// </summary>
        private bool _isValid;
        private readonly bool _isEvoluted;
        /// <summary>
        /// Resource manager used for descriptions and error messages.
        /// </summary>
        private readonly TxtResourceManager RM;

        /// <summary>
        /// Costruttore di default.
        /// </summary>
        public AutomationAddressParser(string value, AddressType addressType, bool isPointToPoint, bool isEvoluted)
        {
            // The fields must be set before ParsingOperation, because the accepted forms and
            // ranges depend on the address type and both flags.
            this._value = value;
            this._addressType = addressType;
            this._isPointToPoint = isPointToPoint;
            this._isEvoluted = isEvoluted;
            // Uses the resource manager held by AutomationAddressUtility; the next constructor
            // takes one as an argument instead.
            RM = AutomationAddressUtility.RM;
            ParsingOperation();
        }

        /// <summary>
        /// Costruttore second level per la risorsa.
        /// </summary>
        public AutomationAddressParser(string value, TxtResourceManager rm, AddressType addressType, bool isPointToPoint, bool isEvoluted)
        {
            this._value = value;
            this._addressType = addressType;
            this._isPointToPoint = isPointToPoint;
            this._isEvoluted = isEvoluted;
            RM = rm;
            ParsingOperation();
        }

        /// <summary>
        /// Costruttore per copy.
        /// </summary>
        public AutomationAddressParser(AutomationAddressParser automationAddressParser, AddressType addressType, bool isPointToPoint, bool isEvoluted)
        {
            // Copies the parsed parts and validity without parsing again, so IsValid reflects the
            // source's flags even when the new type or flags would judge the text differently.
            this._aAutoType = automationAddressParser.AAutoType;
            this._a = automationAddressParser.A;
            this._pl = automationAddressParser.PL;
            this._liv = automationAddressParser.LIV;
            this._i1 = automationAddressParser.I1;
            this._i2 = automationAddressParser.I2;
            this._value = automationAddressParser.Value;
            this._isValid = automationAddressParser.IsValid;
            this._addressType = addressType;
            this._isPointToPoint = isPointToPoint;
            this._isEvoluted = isEvoluted;
            this.RM = automationAddressParser.RM;
        }

        #region Properties

        /// <summary>
        /// Ottiene il tipo di indirizzo AAutoType
        /// </summary>
        public AAutoType AAutoType { get { return this._aAutoType; } }

        /// <summary>
        /// Ottiene il valore dell'indirizzo A
        /// </summary>
        public int A { get { return this._a; } }

        /// <summary>
        /// Ottiene il valore dell'indirizzo PL
        /// </summary>
        public int PL { get { return this._pl; } }
        
        /// <summary>
        /// Ottiene il valore del livello di indirizzamento
        /// </summary>
        public int LIV { get { return this._liv; } }

        /// <summary>
        /// Ottiene il valore dell'interfaccia I1
        /// </summary>
        public int I1 { get { return this._i1; } }

        /// <summary>
        /// Ottiene il valore dell'interfaccia I2
        /// </summary>
        public int I2 { get { return this._i2; } }

        /// <summary>
        /// Ottiene il valore che vale true se l'indirizzo è valido altrimenti false.
        /// </summary>
        public bool IsValid { get { return this._isValid; } }

        /// <summary>
        /// Ottiene il valore
        /// </summary>
        public string Value { get { return _value; } }

        /// <summary>
        /// Implements IPluginsValueParser.GetStrValue
        /// </summary>
        public string GetStrValue { get { return _value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Imposta il tipo di indirizzo in maniera non generico.
        /// </summary>
        public void SetAType(AAutoType aAutoType)
        {
            // Each setter stores its part and rebuilds Value; none checks the range of its input,
            // and IsValid keeps its previous value.
            this._aAutoType = aAutoType;
            GenerateValue();
        }

        /// <summary>
        /// Imposta il tipo di indirizzo A.
        /// </summary>
        public void SetA(int a)
        {
            this._a = a;
            GenerateValue();
        }

        /// <summary>
        /// Imposta il tipo di indirizzo PL.
        /// </summary>
        public void SetPL(int pl)
        {
            this._pl = pl;
            GenerateValue();
        }

        /// <summary>
        /// Imposta il valore del livello di indirizzamento.
        /// </summary>
        public void SetLIV(int level)
        {
            // Only levels 3 and 4 are accepted; any other number is ignored and Value is not
            // regenerated.
            if (level == 3 || level == 4)
            {
                this._liv = level;
                GenerateValue();
            }
        }

        /// <summary>
        /// Imposta il valore dell'interfaccia I1
        /// </summary>
        public void SetI1(int i1)
        {
            this._i1 = i1;
            GenerateValue();
        }

        /// <summary>
        /// Imposta il valore dell'interfaccia I2
        /// </summary>
        public void SetI2(int i2)
        {
            this._i2 = i2;
            GenerateValue();
        }

        /// <summary>
        /// Replaces the text and parses it with the flags given at construction; if parsing stops
        /// early, A, PL, LIV, I1, I2 and the type keep their previous values while IsValid becomes
        /// false.
        /// </summary>
        public void ParseValue(string value)
        {
            this._value = value;
            ParsingOperation();
        }

        /// <summary>
        /// Ritorna la descrizione dell'indirizzo, incapsulato nella stringa.
        /// </summary>
        public string GetDescription()
        {
            string address = string.Empty;
            string descrAddress = string.Empty;

            try
            {
                if (!this._isValid)
                {
                    // An invalid address is described by the "unValid" resource text rather than
                    // by its parts.
                    return RM.GetString("unValid", new string[0]);
                }

                string sA = this._a.ToString();
                string sPL = this._pl.ToString();
                switch (this._liv)
                {
                    case 3:
                        descrAddress = RM.GetString("level3", new string[0]);
                        if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.Numeric)
                        {
                            // Numeric parts are joined without padding, so A=10, PL=5 gives "105",
                            // unlike the "1005" GenerateValue writes for an evoluted address.
                            address = string.Format("{0}{1}", sA, sPL);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.GEN)
                        {
                            address = RM.GetString("gen", new string[0]);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.AMB)
                        {
                            address = string.Format("{0} {1}", RM.GetString("amb", new string[0]), sPL);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.GR)
                        {
                            address = string.Format("{0} {1}", RM.GetString("gr", new string[0]), sPL);
                        }

                        // An Undefined type leaves address empty; "descrLevel3" receives the
                        // address and the level label.
                        return RM.GetString("descrLevel3", new string[2] { address, descrAddress });
                    case 4:
                        descrAddress = RM.GetString("level4", new string[0]);
                        // Interface digits are joined without padding, e.g. I1=0, I2=12 gives
                        // "012".
                        string sI = string.Format("{0}{1}", this._i1, this._i2);
                        if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.Numeric)
                        {
                            address = string.Format("{0}{1}", sA, sPL);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.GEN)
                        {
                            address = RM.GetString("gen", new string[0]);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.AMB)
                        {
                            address = string.Format("{0} {1}", RM.GetString("amb", new string[0]), sPL);
                        }
                        else if (this._aAutoType == calravia.Plugins.AutomationAddress.AAutoType.GR)
                        {
                            address = string.Format("{0} {1}", RM.GetString("gr", new string[0]), sPL);
                        }

                        // "descrLevel4" receives three values: address, level label and interface.
                        return RM.GetString("descrLevel4", new string[3] { address, descrAddress, sI });
                }

                // Reached when the level is neither 3 nor 4.
                return RM.GetString("unValid", new string[0]);
            }
            catch (Exception ex)
            {
                AutomationAddressUtility.LogException("[AutomationAddressParser][GetDescription]", ex);
                // A BTException passes through unchanged; any other exception is logged and
                // wrapped in a BTException with the "cantGeneratePlugin" message.
                if (ex is BTException)
                    throw;
                throw new BTException(RM.GetString("cantGeneratePlugin", new string[0]), ex); 
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Check if the address is valid.
        /// </summary>
        private void ParsingOperation()
        {
            AAutoType tmpAAutoType = AAutoType.Undefined;
            int level = -1;
            string a = string.Empty;
            string pl = string.Empty;
            string i1 = string.Empty;
            string i2 = string.Empty;
            
            //Inizio calcolo parametri espansi.
            ulong aMin = this._isEvoluted || this._addressType != AddressType.actuator ? 0ul : 1ul;
            // Evoluted addresses get wider ranges: A 0..10 (otherwise 1..9, or 0..9 when the type
            // is not actuator), PL 0..15 (1..9), group 1..255 (1..9), I2 up to 15 (9).
            ulong aMax = this._isEvoluted ? 10ul : 9ul;
            ulong plMin = this._isEvoluted ? 0ul : 1ul;
            ulong plMax = this._isEvoluted ? 15ul : 9ul;
            ulong groupMin = 1ul;
            ulong groupMax = this._isEvoluted ? 255ul : 9ul;
            ulong i2Max = this._isEvoluted ? 15ul : 9ul;
            //Fine calcolo parametri espansi.

            try
            {
                // The split gives one token for "15" or "0", two with an empty first for "#3",
                // three for "15#4#01" and four with an empty first for "#3#4#01"; a null Value
                // throws and is caught below as invalid.
                string[] strIndirizzoCodificato = this.Value.Split('#');
                // Set to true first because ParseAddress may clear it for some forms while still
                // returning true.
                this._isValid = true;

                #region CHECK ADDRESS LEGNTH (LEVEL3 OR LEVEL4)

                // Split always returns at least one element, so only the five-or-more test can
                // reject here.
                if (strIndirizzoCodificato.Length == 0 || strIndirizzoCodificato.Length >= 5)
                {
                    this._isValid = false;
                    return;
                }

                if (strIndirizzoCodificato.Length == 1 || (strIndirizzoCodificato.Length == 2 && strIndirizzoCodificato[0] == String.Empty))
                {
                    level = 3;
                }
                else if (strIndirizzoCodificato.Length == 3 || (strIndirizzoCodificato.Length == 4 && strIndirizzoCodificato[0] == String.Empty))
                {
                    level = 4;
                    // GetUpperBound(0) - 1 selects the second-to-last token, which must be exactly
                    // "4": index 1 in "15#4#01" and index 2 in "#3#4#01".
                    if (strIndirizzoCodificato[strIndirizzoCodificato.GetUpperBound(0) - 1] != "4")
                    {
                        this._isValid = false;
                        return;
                    }
                }
                else
                {
                    // Two tokens with a non-empty first, such as "1#2", and four tokens with a
                    // non-empty first are rejected.
                    this._isValid = false;
                    return;
                }

                #endregion

                switch (level)
                {
                    case 3:
                        //Lunghezza 2
                        if (strIndirizzoCodificato.Length == 2)
                        {
                            // Group addresses are refused for point-to-point or light-management
                            // configurations.
                            if (this._isPointToPoint || this._addressType == AddressType.lightManagement)
                            {
                                this._isValid = false;
                                return;
                            }
                            tmpAAutoType = AAutoType.GR;
                            pl = strIndirizzoCodificato[1];
                            // The group number is checked against groupMin..groupMax, so the range is
                            // 1..255 when evoluted and 1..9 otherwise.
                            if (!PluginsUtility.CheckNumericValue(pl, groupMin, groupMax, false))
                            {
                                this._isValid = false;
                                return;
                            }
                        }
                        //Lunghezza 1
                        else if (strIndirizzoCodificato.Length == 1 && !ParseAddress(this.Value, aMin, aMax, plMin, plMax, out tmpAAutoType, out a, out pl))
                        {
                            this._isValid = false;
                            return;
                        }
                        break;
                    case 4:
                        //Lunghezza 4
                        if (strIndirizzoCodificato.Length == 4)
                        {
                            if (this._isPointToPoint || this._addressType == AddressType.lightManagement)
                            {
                                this._isValid = false;
                                return;
                            }
                            tmpAAutoType = AAutoType.GR;
                            // The level-4 group number is checked against the same range as in
                            // the level-3 group branch.
                            pl = strIndirizzoCodificato[1];
                            if (!PluginsUtility.CheckNumericValue(pl, groupMin, groupMax, false))
                            {
                                this._isValid = false;
                                return;
                            }
                            // The interface is the fourth token, after the empty one, the group
                            // number and the "4".
                            if (!ParseInterface(strIndirizzoCodificato[3], i2Max, out i1, out i2))
                            {
                                this._isValid = false;
                                return;
                            }
                        }
                        //Lunghezza 3
                        else if (strIndirizzoCodificato.Length == 3)
                        {
                            // The address token follows the same A/PL rules as a level-3 single
                            // token.
                            if (!ParseAddress(strIndirizzoCodificato[0], aMin, aMax, plMin, plMax, out tmpAAutoType, out a, out pl))
                            {
                                this._isValid = false;
                                return;
                            }
                            if (!ParseInterface(strIndirizzoCodificato[2], i2Max, out i1, out i2))
                            {
                                this._isValid = false;
                                return;
                            }
                            //Controllo se si decide di bloccare la sintassi A#PL#4#I(I1I2) dove A e PL sono uguali rispettivamente a I1 e I2
                            if (a != String.Empty && pl != String.Empty && int.Parse(a) == int.Parse(i1) && int.Parse(pl) == int.Parse(i2))
                            {
                                // A and PL equal to I1 and I2 is rejected, e.g. "15#4#15"; GEN and
                                // AMB forms leave a empty and skip this test.
                                this._isValid = false;
                                return;
                            }
                        }
                        break;
                }

                // int.TryParse stores 0 for an empty string, so A becomes 0 for GEN, AMB and GR,
                // and I1 and I2 become 0 at level 3.
                int.TryParse(a, out this._a);
                int.TryParse(pl, out this._pl);
                this._liv = level;
                int.TryParse(i1, out this._i1);
                int.TryParse(i2, out this._i2);
                this._aAutoType = tmpAAutoType;
                // Only point-to-point instances have Value rewritten into the form GenerateValue
                // builds; other instances keep the text as given.
                if (this._isPointToPoint)
                {
                    GenerateValue();
                }
            }
            catch
            {
                // Any exception marks the address invalid and leaves the stored parts as they
                // were.
                this._isValid = false;
            }
        }

        /// <summary>
        /// Pares the address in format A#PL
        /// </summary>
        /// <returns>Ritorn true se il parsing è ok false in caso di errore.</returns>
        private bool ParseAddress(string value, ulong aMin, ulong aMax, ulong plMin, ulong plMax, out AAutoType aAutoType, out string a, out string pl)
        {
            // Outputs start empty, so forms that set no A (GEN and room addresses) return a as an
            // empty string.
            aAutoType = AAutoType.Undefined;
            a = String.Empty;
            pl = String.Empty;
            try
            {
                //Indirizzo generale
                if (value == "0")
                {
                    // "0" is the general address; point-to-point actuators and light management
                    // refuse it, and it stores PL "1" with no A.
                    if (this._addressType == AddressType.actuator && this._isPointToPoint || this._addressType == AddressType.lightManagement)
                    {
                        return false;
                    }
                    aAutoType = AAutoType.GEN;
                    pl = "1";
                }
                //Indirizzo ambiente
                else if (value == "00")
                {
                    // "00" and "100" are room addresses with PL 0 and 10. They are tested before
                    // the length checks, since "00" would otherwise be read as Numeric 0/0 and
                    // "100" would reach the final else. When the flags forbid them, _isValid is
                    // cleared but the method still returns true, so the parts are stored while
                    // IsValid stays false.
                    if (!this._isEvoluted || this._addressType == AddressType.lightManagement || (this._addressType == AddressType.actuator && this._isPointToPoint))
                    {
                        this._isValid = false;
                    }
                    aAutoType = AAutoType.AMB;
                    pl = "0";
                }
                else if (value == "100")
                {
                    if (!this._isEvoluted || this._addressType == AddressType.lightManagement || (this._addressType == AddressType.actuator && this._isPointToPoint))
                    {
                        this._isValid = false;
                    }
                    aAutoType = AAutoType.AMB;
                    pl = "10";
                }
                else if (value.Length == 1)
                {
                    // A single digit 1..9 is a room address with that digit as PL; the same flags
                    // clear _isValid while parsing continues.
                    if (this._addressType == AddressType.lightManagement || (this._addressType == AddressType.actuator && this._isPointToPoint))
                    {
                        this._isValid = false;
                    }
                    aAutoType = AAutoType.AMB;
                    pl = value;
                    if (!PluginsUtility.CheckNumericValue(pl, 1ul, 9ul, false))
                    {
                        return false;
                    }
                }
                else if (value.Length == 2)
                {
                    // Two characters give one digit each for A and PL, e.g. "15" gives A=1, PL=5;
                    // groupOfActuators refuses this form.
                    aAutoType = AAutoType.Numeric;
                    if (this._addressType == AddressType.groupOfActuators)
                    {
                        return false;
                    }
                    a = value[0].ToString();
                    pl = value[1].ToString();
                    if (!PluginsUtility.CheckNumericValue(a, aMin, aMax, false) || !PluginsUtility.CheckNumericValue(pl, plMin, plMax, false) || (a == "0" && pl == "0"))
                    {
                        return false;
                    }
                }
                else if (value.Length == 4)
                {
                    // Four characters are allowed only for evoluted addresses: two digits of A,
                    // then two of PL, e.g. "1015" gives A=10, PL=15.
                    aAutoType = AAutoType.Numeric;
                    if (!this._isEvoluted || this._addressType == AddressType.groupOfActuators)
                    {
                        return false;
                    }
                    a = value.Substring(0, 2);
                    pl = value.Substring(2, 2);
                    
                    if (!PluginsUtility.CheckNumericValue(a, aMin, aMax, true) || !PluginsUtility.CheckNumericValue(pl, plMin, plMax, true) ||
                        (a == "00" && pl == "00"))
                    {
                        return false;
                    }
                }
                else
                {
                    // Three-character values other than "100", and longer values, are rejected.
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool ParseInterface(string value, ulong i2Max, out string i1, out string i2)
        {
            // Two characters give one digit each for I1 and I2, four characters give two each; I1
            // must be 0..9 and I2 1..i2Max, e.g. "01" gives I1=0, I2=1 and evoluted "0012" gives
            // I1=0, I2=12.
            i1 = string.Empty;
            i2 = string.Empty;
            try
            {
                if (value.Length == 2)
                {
                    i1 = value[0].ToString();
                    i2 = value[1].ToString();
                }
                else if (value.Length == 4)
                {
                    i1 = value.Substring(0, 2);
                    i2 = value.Substring(2, 2);
                }
                if (!PluginsUtility.CheckNumericValue(i1, 0ul, 9ul, value.Length == 2 ? false : true) || !PluginsUtility.CheckNumericValue(i2, 1ul, i2Max, value.Length == 2 ? false : true))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Generates a new value for this instance.
        /// </summary>
        private void GenerateValue()
        {
            try
            {
                // The strings start unpadded; evoluted values are padded below to the fixed
                // two-digit widths that ParseAddress and ParseInterface split by halves.
                string a = this._a.ToString();
                string pl = this._pl.ToString();
                string i1 = this._i1.ToString();
                string i2 = this._i2.ToString();

                if (this._isEvoluted)
                {
                    // For a Numeric evoluted address with A or PL of 10 or more, both parts are
                    // padded, e.g. A=10, PL=5 gives "1005"; other types keep PL unpadded.
                    if (this._a >= 10 || this._pl >= 10)
                    {
                        if (this._aAutoType == AAutoType.Numeric)
                        {
                            a = this._a.ToString().PadLeft(2, '0');
                            pl = this._pl.ToString().PadLeft(2, '0');
                        }
                    }
                    // An I2 of 10 or more pads both interface parts, e.g. I1=0, I2=12 gives
                    // "0012".
                    if (this._i2 >= 10)
                    {
                        i1 = this._i1.ToString().PadLeft(2, '0');
                        i2 = this._i2.ToString().PadLeft(2, '0');
                    }
                }
                // A level other than 3 or 4 leaves Value unchanged.
                switch (this._liv)
                {
                    case 3:
                        if (this._aAutoType == AAutoType.Numeric)
                        {
                            // Level-3 forms carry no interface, so I1 and I2 are reset to 0 and 1.
                            this._i1 = 0;
                            this._i2 = 1;
                            this._value = a + pl;
                        }
                        else if (this._aAutoType == AAutoType.GEN)
                        {
                            // The general address is written as "0", with A and PL forced to 1.
                            this._a = 1;
                            this._pl = 1;
                            this._i1 = 0;
                            this._i2 = 1;
                            this._value = "0";
                        }
                        else if (this._aAutoType == AAutoType.AMB)
                        {
                            this._a = 1;
                            this._i1 = 0;
                            this._i2 = 1;

                            // Room PL 0 and 10 are written as "00" and "100", the spellings
                            // ParseAddress recognizes; any other PL is written as it stands.
                            if (pl == "0")
                            {
                                this._value = "00";
                            }
                            else if (pl == "10")
                            {
                                this._value = "100";
                            }
                            else
                            {
                                this._value = pl;
                            }
                        }
                        else if (this._aAutoType == AAutoType.GR)
                        {
                            this._a = 1;
                            this._i1 = 0;
                            this._i2 = 1;
                            // A group is written with a leading '#', e.g. PL=3 gives "#3".
                            this._value = "#" + pl;
                        }
                        break;
                    case 4:
                        if (this._aAutoType == AAutoType.Numeric)
                        {
                            // For example, A=1, PL=5, I1=0, I2=1 gives "15#4#01".
                            this._value = a + pl + "#4#" + i1 + i2;
                        }
                        else if (this._aAutoType == AAutoType.GEN)
                        {
                            this._a = 1;
                            this._pl = 1;
                            this._value = "0#4#" + i1 + i2;
                        }
                        else if (this._aAutoType == AAutoType.AMB)
                        {
                            this._a = 1;
                            // Room PL 0 and 10 get the same "00" and "100" spellings, followed by
                            // "#4#" and the interface.
                            if (pl == "0")
                            {
                                pl = "00";
                            }
                            else if (pl == "10")
                            {
                                pl = "100";
                            }
                            this._value = pl + "#4#" + i1 + i2;
                        }
                        else if (this._aAutoType == AAutoType.GR)
                        {
                            this._a = 1;
                            this._value = "#" + pl + "#4#" + i1 + i2;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and any exception other than a BTException is wrapped in
                // a BTException with the "cantGeneratePlugin" message.
                AutomationAddressUtility.LogException("[AutomationAddressParser][GenerateValue]", ex);
                if (ex is BTException)
                    throw;
                throw new BTException(RM.GetString("cantGeneratePlugin", new string[0]), ex);
            }
        }

        #endregion
    }
}
