/*
 * Tests the time, Nitoo and OPEN frame plug-ins: their parsers and value and XML round trips
 * directly, and their dialogs through scripted steps. Show returns only after its dialog closes,
 * so Drive is called first to queue the steps. A WinForms timer then runs each step on the visible
 * form on top, which may be a nested dialog or a message box. Text of each closed message box
 * gathers in _messages, and a failing step's exception in _stepFailure, for assertions after Show.
 * Row helpers select a grid row by id and act on its in-place editor, raising protected handlers
 * by reflection as user input would.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using calravia.Plugins;
using calravia.Plugins.CondTime;
using calravia.Plugins.OpenCommandNitoo;
using calravia.Plugins.OpenFrame;
using VisualHint.SmartPropertyGrid;
using Xunit;

namespace calravia.tests
{
    /// <summary>The time, wireless command and OPEN frame plug-ins.</summary>
    public class PluginDialogsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this list starts empty in every test.
        /// CloseMessage appends in the order the messages are closed.
        /// </summary>
        private readonly List<string> _messages = new List<string>();
        /// <summary>
        /// Holds the first exception a step throws, or one made when the steps leave a form open.
        /// Once set, Drive closes the remaining forms.
        /// </summary>
        private Exception _stepFailure;

        [Theory]
        [InlineData("01:02:05", CondTimeReturnFormat.Seconds, "3725")]
        [InlineData("3725", CondTimeReturnFormat.HHMMSS, "01:02:05")]
        [InlineData("3725", CondTimeReturnFormat.HHMM, "01:02")]
        [InlineData("86399", CondTimeReturnFormat.Seconds, "86399")]
        public void CondTimeReadsTimesOrSecondsAndFormats(string value, CondTimeReturnFormat format, string expected)
        {
            // 01:02:05 is 3600 + 120 + 5 = 3725 seconds. In the other direction, HHMM drops the
            // seconds of 3725 and gives "01:02".
            CondTimeUtility time = new CondTimeUtility("en", false, 0, CondTimeVisualizationFormat.HHMMSS, format, Mode.Hour);
            time.SetXmlData("<items><item>" + value + "</item></items>");
            Assert.Equal(expected, time.GetValues()[0]);
            // The XML is rebuilt from the converted value, not from the input text.
            Assert.Equal("<items><item>" + expected + "</item></items>", time.GetXmlData());
        }

        [Fact]
        public void CondTimeRefusesAndDescribesByMode()
        {
            CondTimeUtility delay = new CondTimeUtility("en", false, 0, Mode.Delay);
            // IsValid answers with one bool per value, in order.
            Assert.Equal(new ArrayList { true, false, false }, delay.IsValid(new ArrayList { "3:38:00", "86400", "abc" }));
            // With no value set, the description names the empty state rather than "Not valid".
            Assert.Equal("No delay", delay.GetDescription());
            delay.SetValues(new ArrayList { "86400" });
            Assert.Equal("Not valid", delay.GetDescription());
            // Drive is started before the two SetValues calls below because each shows a message
            // box. The two CloseMessage steps record the messages and close the boxes.
            Drive(CloseMessage, CloseMessage);
            delay.SetValues(new ArrayList { "1", "2" });
            new CondTimeUtility("en", false, 0, Mode.Hour).SetValues(new ArrayList());
            Assert.Equal(new[] { "Only one delay can be given.", "No time was given." }, _messages);
        }

        [Theory]
        [InlineData("*2#2*1*#12##", NitooSystem.Automation, 1, -1, 12, NitooCommandType.Group)]
        [InlineData("*1#2*0*0#7##", NitooSystem.Lights, 0, -1, 7, NitooCommandType.Broadcast)]
        [InlineData("*#1#2*12*#1*50*300##", NitooSystem.Lights, 50, 60, 12, NitooCommandType.Normal)]
        [InlineData("*25#2*17#25*0#3##", NitooSystem.Scenarios, 17, 5, 3, NitooCommandType.Broadcast)]
        public void NitooParsesFrames(string frame, NitooSystem system, int action, int time, int address, NitooCommandType type)
        {
            new OpenCommandNitooUtility("en", false, 0);
            OpenCommandNitooParser parser = new OpenCommandNitooParser(frame);
            Assert.True(parser.IsValid);
            // Comparing as arrays reports all five fields in one failure message.
            Assert.Equal(new object[] { system, action, time, address, type },
                new object[] { parser.System, parser.Action, parser.Time, parser.Address, parser.CommandType });
        }

        [Theory]
        [InlineData("*2#2*3*12##")]
        [InlineData("*9#2*1*12##")]
        [InlineData("*1#2*1*1*2##")]
        [InlineData("*#1#2*12*#1*50*7##")]
        [InlineData("*#1#2*12*#1*50*65405##")]
        [InlineData("*25#2*17*0#3##")]
        [InlineData("*25#2*11*3##")]
        public void NitooRefusesFrames(string frame)
        {
            new OpenCommandNitooUtility("en", false, 0);
            Assert.False(new OpenCommandNitooParser(frame).IsValid);
        }

        [Fact]
        public void NitooBuildsFrames()
        {
            new OpenCommandNitooUtility("en", false, 0);
            OpenCommandNitooParser parser = new OpenCommandNitooParser("*1#2*1*12##");
            // A lights frame with an action but no time is not complete, so IsTimeSettedAndCorrect
            // stays false until SetTime.
            parser.SetAction(30);
            Assert.False(parser.IsTimeSettedAndCorrect);
            // In the expected frames the time field is five times the seconds. 00:02:05 is 125 s
            // and is written 625. In the parse cases, 300 reads back as 60.
            parser.SetTime(new[] { "00", "02", "05" });
            parser.SetCommandType(NitooCommandType.Group);
            Assert.Equal("*#1#2*#12*#1*30*625##", parser.Value);
            Assert.Equal("00:02:05", new OpenCommandNitooParser(parser.Value).TimeValue);
            // After switching to Scenarios, SetTime(60) writes 300 after the action, in the same
            // way.
            parser.SetSystem(NitooSystem.Scenarios);
            parser.SetAction(19);
            parser.SetTime(60);
            Assert.Equal("*25#2*19#300*0#12##", parser.Value);
            parser.SetSystem(NitooSystem.Automation);
            // 16777215 is the largest address the dialog accepts, as its range message below
            // states. The built frame parses back as valid.
            parser.SetAddress(16777215);
            Assert.Equal("*2#2*0*0#16777215##", parser.Value);
            Assert.True(new OpenCommandNitooParser(parser.Value).IsValid);
        }

        [Fact]
        public void OpenFrameParsesBuildsAndDescribes()
        {
            OpenFrameUtility frames = new OpenFrameUtility("en", false, 0, false);
            OpenFrameParser parser = new OpenFrameParser("*1*0*12##", false);
            Assert.Equal(new[] { "1", "0", "12" }, new[] { parser.Who, parser.What, parser.Where });
            // Each setter rebuilds Value at once, so the frame reflects both changes.
            parser.SetWhat("1#100");
            parser.SetWhere("#3");
            Assert.Equal("*1*1#100*#3##", parser.Value);
            // A frame with only two fields is refused, but setting all three parts makes the same
            // parser valid.
            OpenFrameParser broken = new OpenFrameParser("*1*0##", false);
            Assert.False(broken.IsValid);
            broken.SetWho("1");
            broken.SetWhat("0");
            broken.SetWhere("12");
            Assert.True(broken.IsValid);
            // A frame without the closing "##" is refused.
            Assert.False(new OpenFrameParser("*1*0*1", false).IsValid);
            frames.SetValues(new ArrayList { "*1*0*12##" });
            // A null template gives the default wording. With "{0} at {1}", what and where fill
            // the slots, and " (Level 3)" follows in both cases.
            frames.SetDescriptionTemplate(null);
            Assert.Equal("Command: 0 - Address: 12 (Level 3)", frames.GetDescription());
            frames.SetDescriptionTemplate("{0} at {1}");
            Assert.Equal("0 at 12 (Level 3)", frames.GetDescription());
            frames.SetValues(new ArrayList { "*1*0" });
            Assert.Equal("Not valid", frames.GetDescription());
        }

        [Fact]
        public void XmlInAndOut()
        {
            OpenFrameUtility frames = new OpenFrameUtility("en", false, 0, true);
            const string framesXml = "<openframe><item><who>1</who><what>0</what><where>12</where></item><item><who>2</who><what>1</what><where>21</where></item></openframe>";
            frames.SetXmlData(framesXml);
            Assert.Equal(new ArrayList { "*1*0*12##", "*2*1*21##" }, frames.GetValues());
            Assert.Equal(framesXml, frames.GetXmlData());

            OpenCommandNitooUtility nitoo = new OpenCommandNitooUtility("en", false, 0);
            const string nitooXml = "<openCommand><item>*2#2*1*#12##</item><item>*25#2*11*0#1##</item></openCommand>";
            nitoo.SetXmlData(nitooXml);
            Assert.Equal(nitooXml, nitoo.GetXmlData());
            // Two items are described by their count, and a single item by its frame.
            Assert.Equal("2 commands", nitoo.GetDescription());
            nitoo.SetXmlData("<openCommand><item>*2#2*1*#12##</item></openCommand>");
            Assert.Equal("*2#2*1*#12##", nitoo.GetDescription());
        }

        /// <summary>The host's part of examples/NitooCommand.cs, with the nested time dialog.</summary>
        [Fact]
        public void WirelessCommandDialogTakesTheNestedTime()
        {
            OpenCommandNitooUtility nitoo = new OpenCommandNitooUtility("en", false, 0);
            nitoo.SetValues(new ArrayList { "*2#2*1*#7##", "*#1#2*12*#1*50*300##" });
            List<string> seen = new List<string>();
            // The first form is the Nitoo dialog: its row 14 is recorded and the row 13 button
            // opens the nested "Time" dialog. The three CloseMessage steps collect the messages
            // asserted below, in order. 04:00:00 is refused as later than 03:38:00. 00:02:05 later
            // becomes 625 in the second frame. 16777216, one past the largest address, is refused
            // before 500 is taken into the first frame.
            Drive(form => { seen.Add(Find<TiPropertyGrid>(form).FindProperty(14).Property.Value.DisplayString); Click(form, 13); },
                form => { seen.Add(form.Text); Find<TiPropertyGrid>(form).RePopulate(0); SetTime(form, new TimeSpan(4, 0, 0)); },
                Confirm, CloseMessage, Confirm, CloseMessage,
                form => Click(form, 13), form => SetTime(form, new TimeSpan(0, 2, 5)), Confirm,
                form => Edit(form, 4, "16777216"), CloseMessage,
                form => Edit(form, 4, "500"), form => Pick(form, 5, 2), Confirm);
            nitoo.Show();
            Assert.Null(_stepFailure);
            Assert.Equal(new[] { "12", "Time" }, seen);
            Assert.Equal(new[] { "The time must not be later than 03:38:00.", "The command is not valid: set its time.",
                "The address must be a number from 0 to 16777215." }, _messages);
            Assert.Equal(Response.Confirmed, nitoo.GetResponse());
            Assert.Equal(new ArrayList { "*2#2*1*500##", "*#1#2*12*#1*50*625##" }, nitoo.GetValues());
            Assert.Equal("<openCommand><item>*2#2*1*500##</item><item>*#1#2*12*#1*50*625##</item></openCommand>", nitoo.GetXmlData());

            // A refused Confirm followed by closing the dialog leaves the values as they were.
            Drive(form => Pick(form, 12, 3), Confirm, CloseMessage, Cancel);
            nitoo.Show();
            Assert.Equal(new ArrayList { "*2#2*1*500##", "*#1#2*12*#1*50*625##" }, nitoo.GetValues());
        }

        /// <summary>As the scenario page does, with a list, a frame refused and a row's item removed.</summary>
        [Fact]
        public void OpenFrameDialogTakesTheNestedAddress()
        {
            // The middle frame "*2*0##" lacks its where. The first step closes the message shown
            // on opening, whose "1" is that frame's position counted from zero.
            OpenFrameUtility frames = new OpenFrameUtility("en", false, 0, true, false);
            frames.SetValues(new ArrayList { "*1*1*12##", "*2*0##", "*2*1*21##" });
            List<string> titles = new List<string>();
            // The row 6 button opens the nested dialog whose title is recorded. Its pick is
            // confirmed before the outer dialog is confirmed.
            Drive(CloseMessage, form => Remove(form, 12), form => Pick(form, 14, 2), form => Click(form, 6),
                form => { titles.Add(form.Text); Pick(form, 3, 4); }, Confirm, Confirm);
            frames.Show();
            Assert.Null(_stepFailure);
            Assert.Equal(new[] { "Frames not valid: 1. They have been replaced by *0*1*01##." }, _messages);
            Assert.Equal(new[] { "Automation address" }, titles);
            Assert.Equal(Response.Confirmed, frames.GetResponse());
            Assert.Equal(new ArrayList { "*1*1*52##", "*2*2*21##" }, frames.GetValues());
            Assert.Equal("<openframe><item><who>1</who><what>1</what><where>52</where></item><item><who>2</who><what>2</what><where>21</where></item></openframe>", frames.GetXmlData());
            frames.SetDescriptionTemplate("{0} at {1}");
            Assert.Equal("1 at 52 (Level 3)", frames.GetDescription());

            // Closing the nested dialog and then the outer one gives Response.Cancel and keeps the
            // values.
            Drive(form => Click(form, 6), Cancel, Cancel);
            frames.Show();
            Assert.Equal(Response.Cancel, frames.GetResponse());
            Assert.Equal(new ArrayList { "*1*1*52##", "*2*2*21##" }, frames.GetValues());

            // The nested dialog is confirmed with entry 0 and then again with entry 4, the same
            // pick as in the first run, so the values come back unchanged.
            Drive(form => Click(form, 6), form => Pick(form, 3, 0), Confirm, form => Click(form, 6), form => Pick(form, 3, 4), Confirm, Confirm);
            frames.Show();
            Assert.Equal(new ArrayList { "*1*1*52##", "*2*2*21##" }, frames.GetValues());
        }

        /// <summary>
        /// Depth-first search in Controls order. It returns the first match, or null when none is
        /// found.
        /// </summary>
        private static T Find<T>(Control control) where T : Control
        {
            foreach (Control child in control.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Selecting the row makes the grid show its in-place editor. The editor's type depends on
        /// the row's feel, so callers cast it.
        /// </summary>
        private static Control Row(Form form, int id)
        {
            TiPropertyGrid grid = Find<TiPropertyGrid>(form);
            grid.SelectProperty(grid.FindProperty(id));
            return grid.InPlaceControl;
        }

        private static void Invoke(Control control, string method, EventArgs e)
        {
            // Raises a protected On* handler by reflection. The lookup needs an exact parameter
            // type, and EventArgs.Empty matches handlers taking EventArgs.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>Picks entry index of a list row, as a user does.</summary>
        private static void Pick(Form form, int id, int index)
        {
            ComboBox list = (ComboBox)Row(form, id);
            list.SelectedIndex = index;
            // WinForms raises SelectionChangeCommitted only for user changes, not when
            // SelectedIndex is set in code, so it is raised here.
            Invoke(list, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        /// <summary>Types into an edit row and leaves it.</summary>
        private static void Edit(Form form, int id, string text)
        {
            Control edit = Row(form, id);
            edit.Text = text;
            // Setting Text does not move focus, so Leave is raised to have the row handle the text
            // as when the user moves away.
            Invoke(edit, "OnLeave", EventArgs.Empty);
        }

        private static void SetTime(Form form, TimeSpan time)
        {
            DateTimePicker picker = (DateTimePicker)Row(form, 1);
            // Keeps the picker's date and replaces only the time of day.
            picker.Value = picker.Value.Date + time;
            Invoke(picker, "OnLeave", EventArgs.Empty);
        }

        private static void Click(Form form, int id)
        {
            ((Button)Row(form, id)).PerformClick();
        }

        private static void Remove(Form form, int id)
        {
            // Called only to select the row, so that Remove acts on its item.
            Row(form, id);
            Find<PluginsItemManager>(form).uiButtonRemove.PerformClick();
        }

        private static void Confirm(Form form)
        {
            ((Button)typeof(PluginsForm).GetField("uiButtonConfirm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).PerformClick();
        }

        private static void Cancel(Form form)
        {
            // Closing the form without Confirm is how the user cancels.
            form.Close();
        }

        private void CloseMessage(Form form)
        {
            // Message boxes keep their text in a private msgbox_text field. Other forms fall back
            // to their title.
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            _messages.Add(text == null ? form.Text : (string)text.GetValue(form));
            form.Close();
        }

        /// <summary>
        /// Runs each step, a tick apart, on the top open form (a dialog or a message box it shows),
        /// posted so that a step may open a nested dialog. After a failing step, or when the last
        /// step leaves its form open, the open forms are closed.
        /// </summary>
        private void Drive(params Action<Form>[] steps)
        {
            Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
            // A WinForms timer ticks only while a message loop runs, so nothing happens until
            // Show's dialog starts. At 300 ms a tick, 30 idle ticks is about nine seconds.
            Timer timer = new Timer { Interval = 300 };
            Form last = null;
            int idle = 0;
            bool posted = false;
            timer.Tick += delegate
            {
                Form top = null;
                // OpenForms lists forms in the order they opened, so the last visible one is the
                // innermost dialog or message box.
                foreach (Form form in Application.OpenForms)
                {
                    top = form.Visible ? form : top;
                }
                // last is the form the latest step ran on. If it is still visible after all steps
                // plus 30 idle ticks, the script is treated as failed.
                if (_stepFailure != null || (queue.Count == 0 && last.Visible && ++idle > 30))
                {
                    _stepFailure = _stepFailure ?? new Exception("The steps left \"" + last.Text + "\" open.");
                    if (top == null)
                    {
                        timer.Stop();
                        return;
                    }
                    // One form closes per tick, so nested forms close from the innermost outward.
                    top.Enabled = true;
                    top.Close();
                }
                else if (queue.Count == 0 && !last.Visible)
                {
                    // Every step ran and the last step's form has closed, so the script is done.
                    timer.Stop();
                }
                else if (top != null && !posted && queue.Count > 0)
                {
                    Action<Form> step = queue.Dequeue();
                    last = top;
                    posted = true;
                    // BeginInvoke lets the tick return first, so a step that opens a modal dialog
                    // blocks in the posted call, not in the timer.
                    top.BeginInvoke((MethodInvoker)delegate
                    {
                        // Cleared before the step runs. A step blocked in a nested modal loop
                        // therefore still lets the next tick post the next step to the new top
                        // form.
                        posted = false;
                        try
                        {
                            step(top);
                        }
                        catch (Exception ex)
                        {
                            // Catching here keeps the exception out of the message loop. The next
                            // tick sees it and closes the open forms.
                            _stepFailure = ex;
                        }
                    });
                }
            };
            timer.Start();
        }
    }
}
