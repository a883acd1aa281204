/*
 * A command item whose bare Omz numbers default to the Automation kind.
 */
namespace calravia.Common.Entities.Configurators
{
    public class Automation : CommandItem
    {
        public Automation(string description) : base(description, OmzAddressTypes.Automation)
        {
        }
    }
}
