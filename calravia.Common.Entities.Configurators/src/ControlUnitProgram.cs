/*
 * Base of the winter and summer control unit programs, holding a description and a number that
 * ControlUnit checks per season.
 */
namespace calravia.Common.Entities.Configurators
{
    public abstract class ControlUnitProgram
    {
        protected ControlUnitProgram(string description, int number)
        {
            Description = description;
            Number = number;
        }

        public string Description { get; set; }

        public int Number { get; set; }
    }
}
