/*
 * Base of alarm items; it stores the alarm number as decimal text.
 */
namespace calravia.Common.Entities.Configurators
{
    public abstract class Alarm : WebPageItem
    {
        protected Alarm(string description, int number) : base(description)
        {
            Number = number.ToString();
        }

        public string Number { get; set; }
    }
}
