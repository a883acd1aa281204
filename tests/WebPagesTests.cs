/*
 * Drives the configurator's web-page editors the way a user would, inside StartTests.RunProgram.
 * Select picks a tree node and builds and draws its page, while Click and Edit call the protected
 * OnClick and OnUpdatingCell handlers through reflection. Answer closes any modal dialog those
 * handlers raise, using a WinForms timer. Each test starts with NewProject and pushes one page
 * type to its limits, checking which buttons stay enabled. It then saves and reopens with
 * SaveAndReopen, checking that counts, numbers and labels survive. The static managers such as
 * AppHelper and GenericUtilities are shared, so the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using calravia.Common.Entities.Configurators;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Utilities;
using Janus.Windows.GridEX;
using Xunit;

namespace calravia.tests
{
    /// <summary>The web pages driven as the user does: a page chosen in the tree, its buttons and cells.</summary>
    public class WebPagesTests
    {
        /// <summary>
        /// Every test starts from a fresh project named Villa, set up after the application folders
        /// are initialised.
        /// </summary>
        static void NewProject()
        {
            AppFolderManager.InitAppFolders(0);
            AppHelper.Controller.InitProject("Villa");
        }

        /// <summary>Selects a page in the tree; the page is built and drawn as on its selection.</summary>
        static void Select(string name)
        {
            // Takes the first node with that name; an unknown name fails the test at the index.
            BTTreeNode node = AppHelper.TreeManager.GetNodesFromName(name)[0];
            AppHelper.TreeManager.GetTreeView.SelectedNode = node.GetNodeAttributes().TreeNodeImpl;
            // A page is built only on its first selection, while later selections just redraw it.
            if (node.View == null)
                node.BuildNode();
            node.DrawNode();
        }

        static Button Button(string text)
        {
            // Single throws unless the data area holds exactly one item manager with exactly one
            // button of that text, so a missing or duplicate button fails the test.
            return AppHelper.AppMainForm.dataArea.Controls.OfType<BTItemManager>().Single().Controls.OfType<Button>().Single(b => b.Text == text);
        }

        /// <summary>Clicks an item-manager button; a message box or question it raises gets the answer.</summary>
        static void Click(string text, int times = 1, DialogResult answer = DialogResult.OK)
        {
            for (int i = 0; i < times; i++)
            {
                // A disabled button fails the test with its text as the message, so every click
                // also checks the page limits.
                Assert.True(Button(text).Enabled, text);
                // OnClick is protected, so reflection raises the click just as the control would.
                Answer(answer, () => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Button(text), new object[] { EventArgs.Empty }));
            }
        }

        /// <summary>Runs the action, giving each message or question it raises the answer; returns how many there were.</summary>
        internal static int Answer(DialogResult answer, Action action)
        {
            // The action runs on the UI thread and blocks inside ShowDialog. That dialog's message
            // loop still fires this WinForms timer every 100 ms, so the tick can find the modal
            // form and close it with the answer.
            int answered = 0;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Progress forms are left alone, and forms that need Invoke belong to another
                // thread and are skipped.
                Form modal = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !f.InvokeRequired && !(f is calravia.common.GUICommonComponents.ProgressForm));
                if (modal == null)
                    return;
                answered++;
                // DialogResult is set before Close so that ShowDialog returns this answer.
                modal.DialogResult = answer;
                modal.Close();
            };
            timer.Start();
            // The finally block stops the timer even when the action throws, so no stray tick
            // closes a later dialog.
            try { action(); }
            finally { timer.Stop(); }
            return answered;
        }

        static GridEX Grid()
        {
            return AppHelper.AppMainForm.dataArea.Controls.OfType<GridEX>().Single();
        }

        static void SelectRow(int row)
        {
            // Clearing first leaves row as the only selected row.
            Grid().SelectedItems.Clear();
            Grid().SelectedItems.Add(row);
        }

        /// <summary>Types a value in a cell, as the grid's editor hands it over; gives the value the grid keeps.</summary>
        static object Edit(int row, string column, string value, string initialValue)
        {
            GridEX grid = Grid();
            SelectRow(row);
            // The args carry the typed value and the cell's initial value; the handler may replace
            // Value, which is returned, so a blank description comes back as Zone 4.
            UpdatingCellEventArgs args = new UpdatingCellEventArgs(grid.RootTable.Columns[column], value, initialValue);
            // OnUpdatingCell is protected, hence the reflection, and any warning it raises is
            // answered OK.
            Answer(DialogResult.OK, () => grid.GetType().GetMethod("OnUpdatingCell", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { args }));
            return args.Value;
        }

        static void SaveAndReopen()
        {
            ProjectFileManager files = ProjectFileManager.GetInstance(null, null);
            // Saving under the configuration zip name in the data folder and then opening it in
            // OnUpload mode reads the project back.
            files.SaveTo(Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName));
            string opened;
            Assert.True(files.Open(ProjectFileManager.OpenProjectMode.OnUpload, out opened));
            // Re-initialises the tree on the reopened project, and the asserts after it read that
            // project.
            AppHelper.Controller.InitProject(string.Empty);
        }

        [Fact]
        public void LightPagesStopAtTenLightsAndNinePagesAndComeBack()
        {
            StartTests.RunProgram(() =>
            {
                NewProject();
                Select("lights");
                // One page, then nine more lights, makes ten; the disabled '+' shows ten is the
                // limit.
                Click("+P");
                Click("+", 9);
                Assert.False(Button("+").Enabled);
                // Eight more pages make nine, the page limit, and one '-P' leaves eight, matching
                // the reopened count and the label Lights (8).
                Click("+P", 8);
                Assert.False(Button("+P").Enabled);
                Click("-P");

                SaveAndReopen();
                Assert.Equal(8, AppHelper.GetProject().Lights.Pages.Count);
                Assert.Equal(10, AppHelper.GetProject().Lights.Pages[0].Items.Count);
                Assert.Equal("Lights (8)", AppHelper.TreeManager.GetNodesFromName("lights")[0].GetNodeAttributes().TreeNodeImpl.Text);
            });
        }

        [Fact]
        public void ControlUnitsKeepTheirLimitsNumbersAndLabels()
        {
            StartTests.RunProgram(() =>
            {
                NewProject();
                Select("controlUnits");
                // Adding with '+2' up to MaxControlUnit4Zones disables both add buttons, so that
                // count caps both kinds together.
                Click("+2", AppAttributes.MaxControlUnit4Zones);
                Assert.False(Button("+2").Enabled || Button("+").Enabled);
                SelectRow(1);
                Click("-");
                Func<string[]> labels = () => AppHelper.TreeManager.GetNodesFromName("controlUnits")[0].GetNodeAttributes().TreeNodeImpl.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // The unit labels are captured so that the reopened tree can be compared with
                // them.
                string[] before = labels();
                Assert.Equal(AppAttributes.MaxControlUnit4Zones - 1, before.Length);

                Select("zones");
                Click("+", 4);
                Assert.False(Button("+").Enabled);
                Assert.Equal("Zone 4", Edit(3, "Description", " ", "Zone 4"));
                Select("programs");
                // Three '+' and one '+2' reach the program limit, and the '+2' program is numbered
                // 1 again, giving 1, 2, 3, 1.
                Click("+", 3);
                Click("+2");
                Assert.False(Button("+").Enabled);
                ControlUnit unit = AppHelper.GetProject().TempControl.ControlUnits[0];
                Assert.Equal(new[] { 1, 2, 3, 1 }, unit.Programs.Select(p => p.Number));
                SelectRow(3);
                Click("-");
                // '--' raises a question, answered Yes, and empties the programs; with none left,
                // the grid forbids deletion.
                Click("--", answer: DialogResult.Yes);
                Assert.Empty(unit.Programs);
                Assert.Equal(InheritableBoolean.False, Grid().AllowDelete);
                // The one program added here is the single program found after reopening.
                Click("+");

                SaveAndReopen();
                Assert.Equal(before, labels());
                unit = AppHelper.GetProject().TempControl.ControlUnits[0];
                Assert.Equal(4, unit.Zones.Count);
                Assert.Single(unit.Programs);
            });
        }

        [Fact]
        public void AlarmsStopAtEightZonesAndNineAuxiliaries()
        {
            StartTests.RunProgram(() =>
            {
                NewProject();
                Select("alarms");
                // Eight '+' and nine '+2' reach both limits, and removing one alarm re-enables
                // '+', so 8 + 9 − 1 = 16 alarms survive.
                Click("+", 8);
                Click("+2", 9);
                Assert.False(Button("+").Enabled || Button("+2").Enabled);
                SelectRow(0);
                Click("-");
                Assert.True(Button("+").Enabled);

                SaveAndReopen();
                Assert.Equal(16, AppHelper.GetProject().Alarms.Alarms.Count);
            });
        }

        [Fact]
        public void NumberedScenarioGetsAFreeNumberOfItsDialog()
        {
            StartTests.RunProgram(() =>
            {
                NewProject();
                Select("scenarios");
                Click("+P");
                Click("+2", 2);
                SelectRow(2);
                // Row 2's Params button opens a dialog that is cancelled; the scenarios keep the
                // numbers 01 and 02 after reopening.
                Answer(DialogResult.Cancel, () => Grid().GetType().GetMethod("OnColumnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Grid(), new object[] { new ColumnActionEventArgs(Grid().RootTable.Columns["Params"]) }));

                SaveAndReopen();
                Assert.Equal(new[] { "01", "02" }, AppHelper.GetProject().Scenarios.Pages[0].Items.OfType<PPTScenario>().Select(s => s.Number));
            });
        }

        [Fact]
        public void OmzAddressesAreUniqueAcrossThePages()
        {
            StartTests.RunProgram(() =>
            {
                // The static node and entity lists are swapped for lists that include the Omz
                // pages, and the finally block restores them for later tests.
                List<string> nodes = GenericUtilities.ConfigNodes, entities = GenericUtilities.ConfigEntities;
                try
                {
                    GenericUtilities.ConfigNodes = new List<string> { "root", "services", "emailNotification", "webPages", "scenarios", "lights",
                        "automation", "tempControlMain", "alarms", "cameras" };
                    GenericUtilities.ConfigEntities = new List<string> { "general", "language", "lan", "email", "homePage", "scenariosOmz",
                        "lightsOmz", "automationOmz", "tempControlOmz", "alarmsOmz", "camerasOmz" };
                    NewProject();
                    Select("lights");
                    Click("+P");
                    Click("+");
                    Select("tempControlMain");
                    Click("+P");
                    Select("scenarios");
                    Click("+P");
                    Click("+");
                    Select("lights");
                    // As the reopened project shows, 0 is held by the first light and 2 by the
                    // temperature-control item, so both edits are refused and the cell keeps 1;
                    // the free value 5 is accepted.
                    Assert.Equal("1", Edit(1, "Params", "0", "1"));
                    Assert.Equal("1", Edit(1, "Params", "2", "1"));
                    Edit(1, "Params", "5", "1");
                    Select("cameras");
                    // A cameras page added and then removed leaves CamerasOmz with no pages.
                    Click("+P");
                    Click("-P");

                    SaveAndReopen();
                    Assert.Equal(new[] { "0", "5" }, AppHelper.GetProject().Lights.Pages[0].Items.Select(l => l.GetOmzNumber()));
                    Assert.Equal("2", ((WSConfigProject.TempControlOmzNode)AppHelper.GetProject().TempControl).Pages[0].Items[0].GetOmzNumber());
                    Assert.Equal(new[] { "0", "1" }, AppHelper.GetProject().Scenarios.Pages[0].Items.Select(s => ((PPTScenario)s).Number));
                    Assert.Empty(AppHelper.GetProject().CamerasOmz.Pages);
                }
                finally
                {
                    GenericUtilities.ConfigNodes = nodes;
                    GenericUtilities.ConfigEntities = entities;
                }
            });
        }
    }
}
