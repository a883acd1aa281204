/*
 * A web page item with an empty description and no other data.
 */
namespace calravia.Common.Entities.Configurators
{
    public class Appliance : WebPageItem
    {
        public Appliance() : base(string.Empty)
        {
        }
    }
}
