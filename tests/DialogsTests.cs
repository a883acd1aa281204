/*
 * Tests the static checks behind several dialogs: building and splitting IP ranges, validating a
 * server address by its mode, keeping alarm numbers unique, and OPEN frame syntax. The expected
 * strings pin down the formats these helpers must keep.
 */
using System.Xml;
using calravia.common.BTValidator;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Nodes.Parameters;
using calravia.WSConfig.Configurator.Project;
using Xunit;

namespace calravia.tests
{
    public class DialogsTests
    {
        [Fact]
        public void IPRangeJoinsTheOctetsOfTwoHostAddresses()
        {
            Assert.Equal("192-192.168-168.1-2.10-250", IPAddressRangeForm.GetRange("192.168.1.10", "192.168.2.250"));
            Assert.Null(IPAddressRangeForm.GetRange("192.168.1.200", "192.168.1.100"));
            Assert.Null(IPAddressRangeForm.GetRange("192.168.1.1", "192.168.1.255"));
            Assert.Null(IPAddressRangeForm.GetRange("192.168.1", "192.168.1.9"));

            string from, to;
            // One address takes the low end of every pair and the other takes the high end. A
            // single number serves both ends, as 10.0.0-9.1-20 shows. An octet with two dashes
            // fails.
            Assert.True(IPAddressRangeForm.SplitRange("1-255.0-255.0-255.1-254", out from, out to));
            Assert.Equal("1.0.0.1 255.255.255.254", from + " " + to);
            Assert.True(IPAddressRangeForm.SplitRange("10.0.0-9.1-20", out from, out to));
            Assert.Equal("10.0.0.1 10.0.9.20", from + " " + to);
            Assert.False(IPAddressRangeForm.SplitRange("1-2-3.0.0.1", out from, out to));
        }

        [Fact]
        public void ServerAddressFollowsItsMode()
        {
            Assert.True(ServerAddressForm.CheckServerAddress(new ServerAddressValue(ServerAddressValue.ServerAddressModes.IP, "10.0.0.1")));
            Assert.False(ServerAddressForm.CheckServerAddress(new ServerAddressValue(ServerAddressValue.ServerAddressModes.IP, "smtp.example.com")));
            Assert.True(ServerAddressForm.CheckServerAddress(new ServerAddressValue(ServerAddressValue.ServerAddressModes.Name, "smtp.example.com")));
            Assert.False(ServerAddressForm.CheckServerAddress(new ServerAddressValue(ServerAddressValue.ServerAddressModes.Name, "smtp..example.com")));
            Assert.False(ServerAddressForm.CheckServerAddress(new ServerAddressValue(ServerAddressValue.ServerAddressModes.Name, "-smtp.example.com")));
        }

        [Fact]
        public void AlarmNumberIsUniqueWithinItsType()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<allarmi><ausiliari><ausiliario1>a</ausiliario1><ausiliario3>b</ausiliario3></ausiliari>" +
                        "<zone><zona4>z</zona4><is_mon_zona4>0</is_mon_zona4></zone></allarmi>");
            // Auxiliaries use numbers 1 and 3, and a zone uses 4. For the first alarm the test
            // expects 3 to clash but accepts 1 and the zone's 4.
            var node = new WSConfigProject.AlarmsNode(doc.DocumentElement);
            var auxiliary = node.Alarms[0];

            Assert.True(AlarmsForm.CheckNumber(node, auxiliary, 1));
            Assert.False(AlarmsForm.CheckNumber(node, auxiliary, 3));
            Assert.True(AlarmsForm.CheckNumber(node, auxiliary, 4));
        }

        [Fact]
        public void OpenFrameCheck()
        {
            // Valid frames start with "*" and end with "##". A single closing "#", a missing
            // leading "*" and an empty first field are all rejected.
            Assert.True(Validator.CheckOPENFrame("*1*1*12##"));
            Assert.True(Validator.CheckOPENFrame("*#13**0##"));
            Assert.True(Validator.CheckOPENFrame("*1*1*0#4#01##"));
            Assert.False(Validator.CheckOPENFrame("*1*1*12#"));
            Assert.False(Validator.CheckOPENFrame("1*1*12##"));
            Assert.False(Validator.CheckOPENFrame("**1*12##"));
        }
    }
}
