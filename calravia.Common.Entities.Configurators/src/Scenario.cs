/*
 * Abstract base that lets PPT and standard scenarios share one page.
 */
namespace calravia.Common.Entities.Configurators
{
    public abstract class Scenario : WebPageItem
    {
        protected Scenario(string description) : base(description)
        {
        }
    }
}
