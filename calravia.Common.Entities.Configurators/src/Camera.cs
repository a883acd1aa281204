namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Address is two digits, 00 to 95; Level is "2" on the public riser and "" on a private one.
    /// The stored address is the level followed by the address ("205"). Brightness, Contrast,
    /// Color and Quality are 0 to 100; StaircaseLightPresence and OpenGate are "0" or "1". The gate
    /// lock and the staircase light belong to the camera's entrance panel, so they are driven at
    /// the camera's own stored address.
    /// </summary>
    public class Camera : WebPageItem
    {
        public Camera(string description, string storedAddress) : base(description)
        {
            Address = storedAddress.Substring(storedAddress.Length - 2);
            Level = storedAddress.Substring(0, storedAddress.Length - 2);
            Brightness = Contrast = Color = Quality = "50";
            StaircaseLightPresence = OpenGate = "0";
        }

        public Camera(string description, int address) : this(description, "2" + address.ToString("00"))
        {
        }

        public string Address { get; set; }

        public string Level { get; set; }

        public string Brightness { get; set; }

        public string Contrast { get; set; }

        public string Color { get; set; }

        public string Quality { get; set; }

        public string StaircaseLightPresence { get; set; }

        public string OpenGate { get; set; }

        public string GetAddress()
        {
            return Level + Address;
        }

        public string GetOpenGateAddress()
        {
            return GetAddress();
        }

        public string GetStaircaseLightPresenceOnAddress()
        {
            return GetAddress();
        }

        public string GetStaircaseLightPresenceOffAddress()
        {
            return GetAddress();
        }
    }
}
