namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A scenario run by an OPEN frame to a scenario unit.
    /// </summary>
    public class StandardScenario : Scenario
    {
        public StandardScenario(string description) : base(description)
        {
            UnitAddress = string.Empty;
        }

        public string UnitAddress { get; set; }
    }
}
