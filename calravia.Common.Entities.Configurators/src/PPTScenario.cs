namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A scenario recalled by its number.
    /// </summary>
    public class PPTScenario : Scenario
    {
        public PPTScenario(string description) : base(description)
        {
            Number = string.Empty;
        }

        public string Number { get; set; }
    }
}
