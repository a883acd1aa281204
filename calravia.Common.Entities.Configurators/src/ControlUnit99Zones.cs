namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A control unit of up to 99 zones, with scenario programs.
    /// </summary>
    public class ControlUnit99Zones : ControlUnit
    {
        public ControlUnit99Zones(int id) : base(id)
        {
        }
    }
}
