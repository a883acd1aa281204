namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Address is two digits, 00 to 95. SurvCameraPresence is "0" (none) or "1"; Level is "2" for
    /// a public riser and "0" for a private one.
    /// </summary>
    public class EntrancePanel
    {
        public EntrancePanel(string address)
        {
            Address = address;
            SurvCameraPresence = "0";
            Level = "2";
        }

        public EntrancePanel(int address) : this(address.ToString("00"))
        {
        }

        public string Address { get; set; }

        public string SurvCameraPresence { get; set; }

        public string Level { get; set; }

        public string GetAddress()
        {
            return Address.PadLeft(2, '0');
        }
    }
}
