namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// An external probe: Address is its SCS address (1 to 9), SensorAddress the sensor number.
    /// </summary>
    public class ExternalProbe : Zone
    {
        public ExternalProbe(string description, int address) : this(description, address, string.Empty)
        {
        }

        public ExternalProbe(string description, int address, string sensorAddress) : base(description, address)
        {
            SensorAddress = sensorAddress;
        }

        public string SensorAddress { get; set; }
    }
}
