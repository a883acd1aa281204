/*
 * An alarm item whose constructor takes the number first, then the description.
 */
namespace calravia.Common.Entities.Configurators
{
    public class Auxiliary : Alarm
    {
        public Auxiliary(int number, string description) : base(description, number)
        {
        }
    }
}
