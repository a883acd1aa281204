/*
 * Defines a winter program type that passes its description and number unchanged to the base
 * constructor.
 */
namespace calravia.Common.Entities.Configurators
{
    public class ControlUnitWinterProgram : ControlUnitProgram
    {
        public ControlUnitWinterProgram( string description, int number ) : base( description, number )
        {}
    }
}
