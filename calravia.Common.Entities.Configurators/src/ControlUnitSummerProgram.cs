/*
 * Defines a summer program type that passes its description and number unchanged to the base
 * constructor.
 */
namespace calravia.Common.Entities.Configurators
{
    public class ControlUnitSummerProgram : ControlUnitProgram
    {
        public ControlUnitSummerProgram( string description, int number ) : base( description, number ) {}
    }
}
