/*
 * A page of scenarios of any kind; unlike the other pages, it has no move methods.
 */
namespace calravia.Common.Entities.Configurators
{
    public class ScenariosInnerWebPage : InnerWebPage<Scenario>
    {
        public ScenariosInnerWebPage(string description) : base(description)
        {
        }

        public void AddScenario(Scenario item)
        {
            Add(item);
        }
    }
}
