/*
 * A page of TempControl items. Add and move forward to the base list, and a move returns false for
 * an item not on the page or already first or last.
 */
namespace calravia.Common.Entities.Configurators
{
    public class TempControlInnerWebPage : InnerWebPage<TempControl>
    {
        public TempControlInnerWebPage(string description) : base(description)
        {
        }

        public void AddTempControl(TempControl item)
        {
            Add(item);
        }

        public bool MoveUpTempControl(TempControl item)
        {
            return Move(item, -1);
        }

        public bool MoveDownTempControl(TempControl item)
        {
            return Move(item, 1);
        }
    }
}
