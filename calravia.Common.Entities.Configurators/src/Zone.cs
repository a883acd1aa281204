namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A temperature zone; Address is its number as written (1 to 99).
    /// </summary>
    public class Zone : WebPageItem
    {
        public Zone(string description, int address) : base(description)
        {
            Address = address.ToString();
        }

        public string Address { get; set; }
    }
}
