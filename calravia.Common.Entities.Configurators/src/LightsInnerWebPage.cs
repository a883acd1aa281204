/*
 * A page of Light items in display order. Add and move forward to the base list, and a move fails
 * for an absent item or one already at that end.
 */
namespace calravia.Common.Entities.Configurators
{
    public class LightsInnerWebPage : InnerWebPage<Light>
    {
        public LightsInnerWebPage(string description) : base(description)
        {
        }

        public void AddLight(Light item)
        {
            Add(item);
        }

        public bool MoveUpLight(Light item)
        {
            return Move(item, -1);
        }

        public bool MoveDownLight(Light item)
        {
            return Move(item, 1);
        }
    }
}
