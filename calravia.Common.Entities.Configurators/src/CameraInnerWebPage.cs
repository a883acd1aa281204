/*
 * A page of OmzCamera items. Add and move forward to the base list; moving up is a step of -1 and
 * moving down a step of +1.
 */
namespace calravia.Common.Entities.Configurators
{
    public class CameraInnerWebPage : InnerWebPage<OmzCamera>
    {
        public CameraInnerWebPage(string description) : base(description)
        {
        }

        public void AddCamera(OmzCamera item)
        {
            Add(item);
        }

        public bool MoveUpCamera(OmzCamera item)
        {
            return Move(item, -1);
        }

        public bool MoveDownCamera(OmzCamera item)
        {
            return Move(item, 1);
        }
    }
}
