/*
 * Checks how configurator entities number their items and read back their stored strings: program
 * numbers kept per season, four-zone addresses that overlap, and the address forms of temperature
 * controls, lights and cameras.
 */
using calravia.Common.Entities.Configurators;
using Xunit;

namespace calravia.tests
{
    public class EntitiesTests
    {
        [Fact]
        public void ProgramNumbersAreUniquePerSeason()
        {
            var unit = new ControlUnit99Zones(0);
            unit.AddProgram(new ControlUnitWinterProgram("w", 1));
            unit.AddProgram("s", ControlUnitZone.TypeOfProgram.Summer);
            unit.AddProgram("w2", ControlUnitZone.TypeOfProgram.Winter);
            // The test expects the summer program at index 1 to be numbered 1 and the second
            // winter program at index 2 to be numbered 2, since each season counts on its own.
            Assert.Equal(1, unit.Programs[1].Number);
            Assert.Equal(2, unit.Programs[2].Number);
            Assert.Equal(2, unit.CountPrograms(ControlUnitZone.TypeOfProgram.Winter));
            Assert.False(unit.CheckIfProgramNumberUsed(2, ControlUnitZone.TypeOfProgram.Summer));
            Assert.False(unit.CheckIfScenarioProgramNumberUsed(1, ControlUnitZone.TypeOfProgram.Winter));
        }

        [Fact]
        public void FourZoneAddressCoversFourConsecutiveZones()
        {
            var unit = new ControlUnit4Zones(1);
            unit.AddZone(new ControlUnitZone("z", 7));
            // With the flag set, address 5 counts as used because its block of four, 5 to 8, takes
            // in zone 7. Address 8 does not count as used, and 5 is free when the flag is clear.
            Assert.True(unit.CheckIfZoneAddressUsed(5, true));
            Assert.False(unit.CheckIfZoneAddressUsed(5, false));
            Assert.False(unit.CheckIfZoneAddressUsed(8, true));
        }

        [Fact]
        public void StoredFormsReadBack()
        {
            var tempControl = new TempControl("t") { Address = "12" };
            Assert.Equal(OmzAddressTypes.Control, tempControl.OmzType);
            // A new control defaults to Control. After it is switched to Feedback, its Address
            // still yields number 12 and, read into a fresh control, gives back Feedback.
            tempControl.OmzType = OmzAddressTypes.Feedback;
            Assert.Equal("12", tempControl.GetOmzNumber());
            Assert.Equal(OmzAddressTypes.Feedback, new TempControl("t") { Address = tempControl.Address }.OmzType);

            var light = new Light("l") { Address = "*1*0*25##", Dimmer = "1", Timing = "13" };
            var copy = new Light("l");
            // Dimmer and timing are carried over by the type string, and blinking reads back as 0.
            // The address *1*0*25## yields where 25.
            copy.SetType(light.GetType());
            Assert.Equal(new[] { "1", "13", "0" }, new[] { copy.Dimmer, copy.Timing, copy.Blinking });
            Assert.Equal("25", light.GetWhere());

            // A camera built from camera 7's address reads back the zero-padded address 07 and
            // level 2.
            var camera = new Camera("c", new Camera("c", 7).GetAddress());
            Assert.Equal(new[] { "07", "2" }, new[] { camera.Address, camera.Level });
        }
    }
}
