/*
 * Base of detector items. The address comes from the constructor, while Id stays null until it is
 * set.
 */
namespace calravia.Common.Entities.Configurators
{
    public abstract class Detector : WebPageItem
    {
        protected Detector(string description, string address) : base(description)
        {
            Address = address;
        }

        public string Id { get; set; }

        public string Address { get; set; }
    }
}
