namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A control unit of up to 4 zones on consecutive addresses.
    /// </summary>
    public class ControlUnit4Zones : ControlUnit
    {
        public ControlUnit4Zones(int id) : base(id)
        {
        }
    }
}
