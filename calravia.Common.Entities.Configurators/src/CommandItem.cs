namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A web page item that drives an address. A standard address is an OPEN "where" frame such
    /// as "*1*0*12"; an Omz address is a number, optionally prefixed by its kind as "kind#number"
    /// (a bare number has the item's default kind).
    /// </summary>
    public abstract class CommandItem : WebPageItem
    {
        private readonly OmzAddressTypes _defaultOmzType;

        protected CommandItem(string description, OmzAddressTypes defaultOmzType) : base(description)
        {
            _defaultOmzType = defaultOmzType;
            Address = string.Empty;
        }

        public string Address { get; set; }

        public OmzAddressTypes OmzType
        {
            get
            {
                string[] parts = Address.Split('#');
                int kind;
                return parts.Length == 2 && int.TryParse(parts[0], out kind) ? (OmzAddressTypes)kind : _defaultOmzType;
            }
            set
            {
                SetOmzNumber(GetOmzNumber(), value);
            }
        }

        /// <summary>
        /// "*1*0*12" and "*1*0*12##" give "12".
        /// </summary>
        public string GetWhere()
        {
            string[] fields = Address.Split('*');
            return (fields.Length > 3 ? fields[3] : Address).Replace("##", string.Empty);
        }

        public string GetOmzNumber()
        {
            return Address.Substring(Address.IndexOf('#') + 1);
        }

        public void SetOmzNumber(string number, OmzAddressTypes omzType)
        {
            Address = (int)omzType + "#" + number;
        }
    }
}
