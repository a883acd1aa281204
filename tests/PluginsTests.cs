/*
 * Tests the address and IP plugins, first through their parser classes directly and then through
 * the editing dialogs that their utility classes open. The dialog tests queue their steps with
 * Drive before calling Show. Drive's timers then run each step on whichever form is on top, either
 * the dialog or a message box it raised. Grid, Find, Pick, Remove and Type locate controls and act
 * on them as a user would. CloseMessage records each message box text in the shared _messages
 * list, which the refusal tests compare afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.Plugins.IPAddress;
using VisualHint.SmartPropertyGrid;
using Xunit;

namespace calravia.tests
{
    public class PluginsTests
    {
        private readonly List<string> _messages = new List<string>();

        /// <summary>
        /// Each row gives the text, the address type, the point-to-point and evoluted flags, and
        /// the expected validity. The same text can flip with a flag: "#12" passes only when
        /// evoluted, and "0" passes only without point-to-point.
        /// </summary>
        [Theory]
        [InlineData("11", AddressType.actuator, false, false, true)]
        [InlineData("01", AddressType.actuator, false, false, false)]
        [InlineData("01", AddressType.scenario, false, false, true)]
        [InlineData("01", AddressType.OPEN, true, false, true)]
        [InlineData("0", AddressType.actuator, false, false, true)]
        [InlineData("0", AddressType.actuator, true, false, false)]
        [InlineData("5", AddressType.actuator, true, false, false)]
        [InlineData("#3", AddressType.actuator, false, false, true)]
        [InlineData("#3", AddressType.actuator, true, false, false)]
        [InlineData("#12", AddressType.actuator, false, false, false)]
        [InlineData("#12", AddressType.actuator, false, true, true)]
        [InlineData("12", AddressType.groupOfActuators, false, false, false)]
        [InlineData("00", AddressType.actuator, false, false, false)]
        [InlineData("00", AddressType.actuator, false, true, true)]
        [InlineData("1015", AddressType.actuator, false, false, false)]
        [InlineData("1015", AddressType.actuator, false, true, true)]
        [InlineData("12#4#34", AddressType.actuator, false, false, true)]
        [InlineData("12#4#12", AddressType.actuator, false, false, false)]
        [InlineData("12#5#34", AddressType.actuator, false, false, false)]
        [InlineData("12#5", AddressType.actuator, false, false, false)]
        [InlineData("#300#4#12", AddressType.actuator, false, true, false)]
        [InlineData("11", AddressType.lightManagement, true, false, true)]
        [InlineData("0", AddressType.lightManagement, false, false, false)]
        [InlineData("5", AddressType.lightManagement, false, false, false)]
        [InlineData("#3", AddressType.lightManagement, false, false, false)]
        public void AutomationAddressParserValidatesByType(string value, AddressType type, bool isPointToPoint, bool isEvoluted, bool valid)
        {
            // The utility is built only for its side effects and is not kept; the parser below is
            // then judged with the same type and flags.
            new AutomationAddressUtility("en", false, 0, type, isPointToPoint, false, isEvoluted);
            Assert.Equal(valid, new AutomationAddressParser(value, type, isPointToPoint, isEvoluted).IsValid);
        }

        [Fact]
        public void AutomationAddressParserFormatsAndDescribes()
        {
            // Built for its side effects with language "it", which matches the Italian
            // descriptions asserted below.
            new AutomationAddressUtility("it", false, 0, AddressType.actuator, false, false, true);
            AutomationAddressParser parser = new AutomationAddressParser("11", AddressType.actuator, false, true);
            // Each setter rewrites Value: on "11", SetPL(12) gives "0112", and the three later
            // setters append "#4#0312", the "03" coming from SetI1(3).
            parser.SetPL(12);
            Assert.Equal("0112", parser.Value);
            parser.SetLIV(4);
            parser.SetI1(3);
            parser.SetI2(12);
            Assert.Equal("0112#4#0312", parser.Value);
            Assert.Equal("112 (Livello 4, interfaccia 312)", parser.GetDescription());
            // The same "100" gets a description only when the evoluted flag is set; without it the
            // parser reports "Non valido".
            Assert.Equal("Ambiente 10 (Livello 3)", new AutomationAddressParser("100", AddressType.actuator, false, true).GetDescription());
            Assert.Equal("Non valido", new AutomationAddressParser("100", AddressType.actuator, false, false).GetDescription());
        }

        [Theory]
        [InlineData("192.168.1.24", IPType.classicIP, true)]
        [InlineData("0.168.1.24", IPType.classicIP, false)]
        [InlineData("192.168.1.255", IPType.classicIP, false)]
        [InlineData("192.168.01.2", IPType.classicIP, false)]
        [InlineData("192.168.1", IPType.classicIP, false)]
        [InlineData("192.168.1.x", IPType.classicIP, false)]
        [InlineData("255.255.255.0", IPType.classicIP, false)]
        [InlineData("255.255.255.0", IPType.mask, true)]
        [InlineData("255.256.255.0", IPType.mask, false)]
        [InlineData("DHCP", IPType.classicIP, true)]
        [InlineData("", IPType.mask, true)]
        public void IPAddressParserValidatesByType(string value, IPType type, bool valid)
        {
            // Built for its side effects only, with the IPType passed as its int value.
            new IPAddressUtility("en", false, 0, (int)type, "192.168.1.24");
            IPAddressParser parser = new IPAddressParser(value, type, "192.168.1.24");
            Assert.Equal(valid, parser.IsValid);
            // A copy that parses the same text again must reach the same validity as the original.
            IPAddressParser copy = new IPAddressParser(parser);
            copy.ParseValue(value);
            Assert.Equal(valid, copy.IsValid);
            // Starts from the opposite kind of value (an address if the text is "DHCP", else
            // "DHCP"), so equal descriptions show that the result depends only on the last parsed
            // text.
            IPAddressParser other = new IPAddressParser(value == "DHCP" ? "10.0.0.1" : "DHCP", type, "192.168.1.24");
            other.ParseValue(value);
            Assert.Equal(parser.GetDescription(), other.GetDescription());
            parser.SetDHCP(true);
            Assert.Equal("DHCP", parser.GetDescription());
            parser.SetDHCP(false);
            for (int i = 0; i < 4; i++)
                parser.SetValue(i, new[] { 255, 255, 255, 0 }[i]);
            Assert.Equal(type == IPType.mask, parser.IsValid);
            // A single octet of 256 makes even a mask invalid.
            parser.SetValue(1, 256);
            Assert.False(parser.IsValid);
        }

        [Fact]
        public void XmlInAndOut()
        {
            AutomationAddressUtility addresses = new AutomationAddressUtility("en", false, 0, AddressType.actuator, false, true);
            // Before any data is set, the XML is null, not an empty document.
            Assert.Null(addresses.GetXmlData());
            const string xml = "<addresses><where>11</where><where>#3</where></addresses>";
            addresses.SetXmlData(xml);
            Assert.Equal(new ArrayList { "11", "#3" }, addresses.GetValues());
            // The values round-trip to exactly the same XML string.
            Assert.Equal(xml, addresses.GetXmlData());
            Assert.Equal("2 addresses", addresses.GetDescription());

            IPAddressUtility ip = new IPAddressUtility("en", false, 0, 1, "255.255.255.0");
            ip.SetXmlData("<items><item>255.255.0.0</item></items>");
            Assert.Equal("<items><item>255.255.0.0</item></items>", ip.GetXmlData());
            Assert.Equal("255.255.0.0", ip.GetDescription());
        }

        [Fact]
        public void EditOneAddressThroughTheGrid()
        {
            AutomationAddressUtility utility = new AutomationAddressUtility("en", false, 0, AddressType.actuator, false, false);
            utility.SetValues(new ArrayList { "11" }, false);
            // Drive only starts timers, so it has to come before Show. The asserts after Show rely
            // on Show returning once the steps have closed the dialog.
            Drive(form => Pick(Grid(form), 3, 4), Confirm);
            utility.Show();
            Assert.Equal(Response.Confirmed, utility.GetResponse());
            Assert.Equal("51", utility.GetValues()[0]);
            Assert.Equal("51 (Level 3)", utility.GetDescription());
        }

        [Fact]
        public void EditAListOfAddresses()
        {
            AutomationAddressUtility utility = new AutomationAddressUtility("en", false, 0, AddressType.actuator, false, true);
            utility.SetValues(new ArrayList { "11", "12", "13" }, true);
            List<Action<Form>> steps = new List<Action<Form>>();
            // The numbers are grid property ids passed to FindProperty, not positions in the list.
            steps.Add(form => Remove(form, 12));
            steps.Add(form => Remove(form, 2));
            steps.Add(form => Remove(form, 5));
            for (int i = 0; i < 15; i++)
            {
                // The lambda does not capture i, so every step is the same click.
                steps.Add(form => PluginsUtility.GetItemManager.uiButtonAdd.PerformClick());
            }
            // After the fifteen clicks, Add must be disabled; the confirmed list then holds 16
            // entries.
            steps.Add(form => Assert.False(PluginsUtility.GetItemManager.uiButtonAdd.Enabled));
            steps.Add(Confirm);
            Drive(steps.ToArray());
            utility.Show();
            ArrayList values = utility.GetValues();
            Assert.Equal(16, values.Count);
            Assert.Equal("13", values[0]);
            Assert.Equal("11", values[15]);
        }

        [Theory]
        [InlineData("12#4#13", false, 7, 1, "Address 1: at level 4 the area and the light point must not equal the interface (I1, I2).")]
        [InlineData("01", true, 4, 0, "Address 1: area 0 with light point 0 is not allowed.")]
        public void ConfirmChecksRefuse(string value, bool isEvoluted, int row, int index, string message)
        {
            AutomationAddressUtility utility = new AutomationAddressUtility("en", false, 0, AddressType.actuator, false, false, isEvoluted);
            utility.SetValues(new ArrayList { value });
            // Confirm raises a refusal box. CloseMessage records its text and closes it, then the
            // dialog itself is closed. That gives Cancel and leaves the original value in place.
            Drive(form => Pick(Grid(form), row, index), Confirm, CloseMessage, form => form.Close());
            utility.Show();
            Assert.Equal(new[] { message }, _messages);
            Assert.Equal(Response.Cancel, utility.GetResponse());
            Assert.Equal(value, utility.GetValues()[0]);
        }

        [Fact]
        public void EditAnIPAddressAndASubnetMask()
        {
            IPAddressUtility ip = new IPAddressUtility("en", false, 0, 0, "192.168.1.24", true, false);
            ip.SetValues(new ArrayList { "10.0.0.1" });
            // An octet of 300 and then all-empty octets are both refused with the same message.
            // Only ticking DHCP lets Confirm through.
            Drive(form => Type(form, "10", "0", "0", "300"), Confirm, CloseMessage,
                form => Type(form, "", "", "", ""), Confirm, CloseMessage,
                form => ((CheckBox)Find(form, "uiCheckBoxDHCP")).Checked = true, Confirm);
            ip.Show();
            Assert.Equal(Response.Confirmed, ip.GetResponse());
            Assert.Equal("DHCP", ip.GetValues()[0]);
            Assert.Equal(new[] { "The value is not valid.", "The value is not valid." }, _messages);

            IPAddressUtility mask = new IPAddressUtility("en", false, 0, 1, "255.255.255.0", false, true);
            mask.SetValues(new ArrayList { "255.255.0.0" });
            // The DHCP box is hidden for a mask, which is built with type 1 and the last flag set.
            Drive(form => Assert.False(Find(form, "uiCheckBoxDHCP").Visible), form => Type(form, "255", "255", "255", "0"), Confirm);
            mask.Show();
            Assert.Equal("255.255.255.0", mask.GetValues()[0]);
            // All-empty octets are accepted for a mask and stored as an empty string.
            Drive(form => Type(form, "", "", "", ""), Confirm);
            mask.Show();
            Assert.Equal("", mask.GetValues()[0]);
        }

        private static PrpAutomationAddress Grid(Control control)
        {
            // Depth-first search returning the first grid met, or null when no descendant is one.
            foreach (Control child in control.Controls)
            {
                PrpAutomationAddress grid = child as PrpAutomationAddress ?? Grid(child);
                if (grid != null)
                {
                    return grid;
                }
            }
            return null;
        }

        private static Control Find(Form form, string name)
        {
            // Searches all descendants and takes the first match, so a missing name throws instead
            // of returning null.
            return form.Controls.Find(name, true)[0];
        }

        /// <summary>Picks entry index of the list row id, as a user does.</summary>
        private static void Pick(PrpAutomationAddress grid, int id, int index)
        {
            grid.SelectProperty(grid.FindProperty(id));
            // Selecting a property opens its in-place editor; for a list row that editor is a
            // combo box.
            PropInPlaceList list = (PropInPlaceList)grid.InPlaceControl;
            list.SelectedIndex = index;
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, which fires
            // only on a user's choice. The protected raiser is therefore invoked by reflection so
            // the grid reacts.
            typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
        }

        private static void Remove(Form form, int id)
        {
            PrpAutomationAddress grid = Grid(form);
            grid.SelectProperty(grid.FindProperty(id));
            // The Remove button belongs to the item manager reached through the static
            // PluginsUtility, not to the form passed in.
            PluginsUtility.GetItemManager.uiButtonRemove.PerformClick();
        }

        private static void Type(Form form, params string[] octets)
        {
            for (int i = 0; i < octets.Length; i++)
            {
                // The boxes are named uiTextBoxOctet0 to uiTextBoxOctet3, matching the octet
                // order.
                Find(form, "uiTextBoxOctet" + i).Text = octets[i];
            }
        }

        private static void Confirm(Form form)
        {
            ((Button)Find(form, "uiButtonConfirm")).PerformClick();
        }

        private void CloseMessage(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            // Forms without a msgbox_text field are recorded by their caption instead.
            _messages.Add(text == null ? form.Text : (string)text.GetValue(form));
            form.Close();
        }

        /// <summary>
        /// Runs each step, a tick apart, on the top open form: the dialog, or a message box it shows.
        /// Each step has its own timer, since a step that opens a message box stays in its tick.
        /// </summary>
        private static void Drive(params Action<Form>[] steps)
        {
            Drive(new Queue<Action<Form>>(steps));
        }

        private static void Drive(Queue<Action<Form>> steps)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, here the loop of the
            // dialog that Show opens.
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form top = null;
                // The last visible form in OpenForms is the most recently opened one, so a message
                // box wins over the dialog beneath it.
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible)
                    {
                        top = form;
                    }
                }
                if (top == null)
                {
                    // With no visible form yet, the timer keeps ticking until Show has opened one.
                    return;
                }
                // Stopped before the step runs, so each timer runs its step once.
                timer.Stop();
                Action<Form> step = steps.Dequeue();
                if (steps.Count > 0)
                {
                    // The next timer starts before this step runs, because a step that opens a
                    // modal box does not return until that box closes.
                    Drive(steps);
                }
                step(top);
            };
            timer.Start();
        }
    }
}
