namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A zone of a control unit; Type is stored as its number, Fancoil as "0" or "1".
    /// </summary>
    public class ControlUnitZone : Zone
    {
        public enum TypeOfZones
        {
            Heating,
            Cooling,
            HeatingAndCooling,
        }

        public enum TypeOfProgram
        {
            Winter,
            Summer,
        }

        public ControlUnitZone(string description, int address) : base(description, address)
        {
            Fancoil = "0";
        }

        public TypeOfZones Type { get; set; }

        public string Fancoil { get; set; }
    }
}
