/*
 * A detector with no data beyond its description and address.
 */
namespace calravia.Common.Entities.Configurators
{
    public class LuxLevelDetector : Detector
    {
        public LuxLevelDetector(string description, string address) : base(description, address)
        {
        }
    }
}
