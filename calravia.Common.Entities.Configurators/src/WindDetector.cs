namespace calravia.Common.Entities.Configurators
{
    public class WindDetector : Detector
    {
        /// <summary>
        /// Adds nothing to Detector; only its type sets it apart.
        /// </summary>
        public WindDetector(string description, string address) : base(description, address)
        {
        }
    }
}
