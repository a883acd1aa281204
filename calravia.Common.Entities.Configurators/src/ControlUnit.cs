using System.Collections.Generic;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// A temperature control unit: its zones, its programs and (99-zone units) its scenario
    /// programs. Winter and summer programs share one list; a number is unique per season.
    /// </summary>
    public abstract class ControlUnit
    {
        protected ControlUnit(int id)
        {
            Id = id;
            Zones = new List<ControlUnitZone>();
            Programs = new List<ControlUnitProgram>();
            ScenarioPrograms = new List<ControlUnitProgram>();
        }

        public int Id { get; private set; }

        public List<ControlUnitZone> Zones { get; private set; }

        public List<ControlUnitProgram> Programs { get; private set; }

        public List<ControlUnitProgram> ScenarioPrograms { get; private set; }

        public void AddZone(ControlUnitZone zone)
        {
            Zones.Add(zone);
        }

        public void AddProgram(ControlUnitProgram program)
        {
            Programs.Add(program);
        }

        /// <summary>
        /// Adds a program of the season with the lowest number not yet used in that season.
        /// </summary>
        public void AddProgram(string description, ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            int number = 1;
            while (CheckIfProgramNumberUsed(number, typeOfProgram))
                number++;
            Programs.Add(typeOfProgram == ControlUnitZone.TypeOfProgram.Winter
                             ? (ControlUnitProgram)new ControlUnitWinterProgram(description, number)
                             : new ControlUnitSummerProgram(description, number));
        }

        public void AddScenarioProgram(ControlUnitProgram program)
        {
            ScenarioPrograms.Add(program);
        }

        public int CountPrograms(ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            return Programs.FindAll(p => IsOfType(p, typeOfProgram)).Count;
        }

        public bool CheckIfProgramNumberUsed(int number, ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            return Programs.Exists(p => p.Number == number && IsOfType(p, typeOfProgram));
        }

        public bool CheckIfScenarioProgramNumberUsed(int number, ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            return ScenarioPrograms.Exists(p => p.Number == number && IsOfType(p, typeOfProgram));
        }

        /// <summary>
        /// For a 4-zone unit the address starts four consecutive addresses, so 5 checks 5 to 8.
        /// </summary>
        public bool CheckIfZoneAddressUsed(int address, bool isControlUnit4Zones)
        {
            int last = isControlUnit4Zones ? address + 3 : address;
            return Zones.Exists(z => int.Parse(z.Address) >= address && int.Parse(z.Address) <= last);
        }

        private static bool IsOfType(ControlUnitProgram program, ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            return program is ControlUnitWinterProgram == (typeOfProgram == ControlUnitZone.TypeOfProgram.Winter);
        }
    }
}
