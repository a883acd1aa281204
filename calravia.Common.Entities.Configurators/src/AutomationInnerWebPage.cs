/*
 * A page of Automation items. Add and move forward to the base list, and a move returns false when
 * the item is absent or already at that end.
 */
namespace calravia.Common.Entities.Configurators
{
    public class AutomationInnerWebPage : InnerWebPage<Automation>
    {
        public AutomationInnerWebPage(string description) : base(description)
        {
        }

        public void AddAutomation(Automation item)
        {
            Add(item);
        }

        public bool MoveUpAutomation(Automation item)
        {
            return Move(item, -1);
        }

        public bool MoveDownAutomation(Automation item)
        {
            return Move(item, 1);
        }
    }
}
