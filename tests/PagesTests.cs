/*
 * Runs the property-grid pages inside the started program (StartTests.RunProgram) and edits them
 * the way a user would. NewProject initialises the folders and starts a named project through the
 * controller. Page selects a tree node, draws it and returns its grid. Edit selects a property,
 * types a text or picks a list index in its in-place editor, then moves the selection away. Click
 * invokes a button of the item manager shown in the data area. Error runs a full validity check
 * and reads one property's error. The tests check the values through a save and reopen, the
 * validators' limits, and the rules linking fields to one another.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;
using Xunit;

namespace calravia.tests
{
    /// <summary>The property-grid pages, from the program's start, edited as the user edits them.</summary>
    public class PagesTests
    {
        private static void NewProject(string name)
        {
            AppFolderManager.InitAppFolders(0);
            AppHelper.Controller.InitProject(name);
        }

        /// <summary>Selects the page in the tree and draws it, as the controller does on a click (the tree of a form
        /// never shown raises no AfterSelect), and gives its grid.</summary>
        private static BTPropertyGrid Page(string name)
        {
            // The first node with that name is taken. If there is none, the index throws.
            BTTreeNode node = AppHelper.TreeManager.GetNodesFromName(name)[0];
            AppHelper.TreeManager.GetTreeView.SelectedNode = node.GetNodeAttributes().TreeNodeImpl;
            node.DrawNode();
            return (BTPropertyGrid)node.View;
        }

        /// <summary>Types a text, or picks a list entry, in the property's editor and leaves it.</summary>
        private static void Edit(BTPropertyGrid grid, int id, object value)
        {
            // The property is found by its numeric id, as laid out by each page's grid.
            grid.SelectProperty(grid.FindProperty(id));
            PropInPlaceList list = grid.InPlaceControl as PropInPlaceList;
            // A list editor takes the value as an int index, any other editor as a string. The
            // wrong type throws InvalidCastException.
            if (list != null)
                list.SelectedIndex = (int)value;
            else
                grid.InPlaceControl.Text = (string)value;
            // Selecting id -1 moves the selection off the edited property, closing its editor so
            // the value is stored.
            grid.SelectProperty(grid.FindProperty(-1));
        }

        private static string Shown(string page, int id)
        {
            // DisplayString is what the grid shows, so the tests compare displayed text, not model
            // values.
            return Page(page).FindProperty(id).Property.Value.DisplayString;
        }

        private static void Click(int button)
        {
            // Single fails unless the data area holds exactly one item manager. The button is
            // taken by its index among that manager's controls.
            BTItemManager itemManager = AppHelper.AppMainForm.dataArea.Controls.OfType<BTItemManager>().Single();
            // OnClick is protected on Button. Invoking it raises the Click handlers as a real
            // click would.
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(itemManager.Controls[button], new object[] { EventArgs.Empty });
        }

        private static string Error(BTPropertyGrid grid, int id)
        {
            NodeStatus status;
            // The error is looked up by the property id as a string. The tests treat null as no
            // error.
            grid.CheckValidity(ValidityCheckModes.Full, out status);
            return status.GetError(id.ToString());
        }

        [Fact]
        public void EachPageKeepsItsValuesAcrossSaveAndOpen()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                BTPropertyGrid clock = Page("clock");
                // List properties take indices and text properties take strings. The values only
                // need to differ from a new project's, so the reopen can prove they were kept.
                Edit(clock, 1, 13);
                Edit(clock, 2, 0);
                Edit(clock, 3, 2);
                Edit(Page("language"), 1, 4);
                Edit(Page("webSession"), 1, 2);
                BTPropertyGrid authentication = Page("authentication");
                Edit(authentication, 1, "mario");
                Edit(authentication, 6, "98765");
                Edit(Page("emailNotification"), 1, 1);
                Edit(Page("emailNotification"), 3, "casa@posta.it");
                BTPropertyGrid portal = Page("myHomePortal");
                Edit(portal, 1, 1);
                Edit(portal, 2, "123456");
                Click(0);
                BTPropertyGrid remote = Page("remoteAccess");
                Edit(remote, 2, 1);
                Edit(remote, 3, 4);
                Edit(remote, 5, 1);
                Edit(Page("univocalIdentifier"), 1, "42");
                Edit(Page("address"), 1, "12");
                // Drawing this page makes the item manager's buttons belong to it. The two clicks
                // give the two entries counted at the end.
                Page("ipEnabling");
                Click(0);
                Click(0);
                string[] values = { Shown("clock", 1), Shown("clock", 3), Shown("language", 1), Shown("webSession", 1), Shown("emailNotification", 1),
                    Shown("remoteAccess", 3), Shown("remoteAccess", 6) };
                // An empty display would make the later comparison meaningless, so every collected
                // value must show something.
                Assert.DoesNotContain(string.Empty, values);

                ProjectFileManager files = ProjectFileManager.GetInstance(null, null);
                string saved = Path.Combine(Path.GetTempPath(), "pagesTests.wscfg");
                files.SetFileName(saved);
                bool cancel, no;
                files.Save(AppHelper.AppMainForm, false, false, out cancel, out no);
                // The save must neither be cancelled nor leave the project marked as modified.
                Assert.False(cancel || files.IsModified());
                // A different project replaces the current one first, so whatever is read
                // afterwards can only come from the saved file.
                NewProject("Other");
                File.Copy(saved, Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName), true);
                string opened;
                Assert.True(files.Open(ProjectFileManager.OpenProjectMode.OnUpload, out opened));
                // The opened file is placed in the data folder under the zip name. An empty name
                // then builds the project from it.
                AppHelper.Controller.InitProject(string.Empty);

                Assert.Equal(values, new[] { Shown("clock", 1), Shown("clock", 3), Shown("language", 1), Shown("webSession", 1), Shown("emailNotification", 1),
                    Shown("remoteAccess", 3), Shown("remoteAccess", 6) });
                Assert.Equal("mario", Shown("authentication", 1).Trim());
                Assert.Equal("98765", Shown("authentication", 6).Trim());
                Assert.Equal("casa@posta.it", Shown("emailNotification", 3));
                Assert.Equal("123456", Shown("myHomePortal", 2).Trim());
                // This is the row at BitNumber, which the earlier click on the portal page
                // affects. It must read back as "1".
                Assert.Equal("1", Shown("myHomePortal", MyHomePortalPropertyGrid.BitNumber));
                Assert.Equal("42", Shown("univocalIdentifier", 1));
                Assert.Equal("12", Shown("address", 1));
                Assert.Equal(2, AppHelper.GetProject().IpEnabling.Count);
            });
        }

        [Fact]
        public void AuthenticationChecksLoginsAndTheOpenPassword()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                BTPropertyGrid grid = Page("authentication");
                PropertyValidatorBase login = grid.FindProperty(1).Property.Value.Validator;
                PropertyValidatorBase open = grid.FindProperty(6).Property.Value.Validator;
                // As checked here, a four-character login fails and five characters pass. The open
                // password must be digits only, from five to nine of them.
                Assert.False(login.Check("abcd", true));
                Assert.True(login.Check("abcde", true));
                Assert.False(open.Check("1234", true));
                Assert.False(open.Check("12a45", true));
                Assert.False(open.Check("1234567890", true));
                Assert.True(open.Check("123456789", true));
                Assert.NotNull(grid.FindProperty(3).Property);
                Edit(grid, 1, "rossi1");
                // The same text in properties 1 and 2 must end up as the users' password.
                Edit(grid, 2, "rossi1");
                Assert.Equal("rossi1", AppHelper.GetProject().Users.UserPassword.Trim());

                // The entity list is static and shared with the other tests, so the added entry is
                // removed in finally even when an assertion fails.
                GenericUtilities.ConfigEntities.Add("usersF453");
                try
                {
                    NewProject("Casa");
                    grid = Page("authentication");
                    // With this entity, a new project's page has no properties 3 and 4 but still
                    // has 6.
                    Assert.Null(grid.FindProperty(3).Property);
                    Assert.Null(grid.FindProperty(4).Property);
                    Assert.NotNull(grid.FindProperty(6).Property);
                }
                finally
                {
                    GenericUtilities.ConfigEntities.Remove("usersF453");
                }
            });
        }

        [Fact]
        public void EthernetWantsTheRouterInTheSubnetOfItsAddress()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                BTPropertyGrid grid = Page("ethernet");
                WSConfig.Configurator.Project.WSConfigProject.LanNode lan = AppHelper.GetProject().Lan;
                lan.IpAddress.SetValues(192, 168, 2, 35);
                lan.IpRouter.SetValues(192, 168, 1, 1);
                Assert.Equal(Lang.validator_message_errorEthernet, Error(grid, 1));
                Assert.Equal(Lang.validator_message_errorEthernet, Error(grid, 3));
                lan.SubNetmask.SetValues(255, 255, 0, 0);
                Assert.Null(Error(grid, 1));
                lan.IpRouter.SetEmpty();
                lan.SubNetmask.SetValues(255, 255, 255, 0);
                Assert.Null(Error(grid, 3));
                lan.IpRouter.SetValues(192, 168, 1, 1);
                lan.IpAddress.SetEmpty();
                // An empty address reports the empty-value error, not the subnet one.
                Assert.Equal(Lang.validator_message_errorEmptyValue, Error(grid, 1));
            });
        }

        [Fact]
        public void EmailNotificationChecksItsFieldsAndFollowsItsLinks()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                BTPropertyGrid grid = Page("emailNotification");
                // Picking index 1 in property 13 turns notification on. The page is fetched again
                // so the checks run on the grid drawn after that change.
                Edit(grid, 13, 1);
                Assert.Equal("1", AppHelper.GetProject().Email.Enabling);
                grid = Page("emailNotification");
                Assert.Equal(Lang.validator_message_errorDescription, Error(grid, 2));
                Assert.Equal(Lang.validator_message_errorEmail, Error(grid, 3));
                // Besides the error on an empty field, the validator rejects text that is not an
                // address.
                Assert.False(grid.FindProperty(3).Property.Value.Validator.Check("not an address", true));
                Edit(grid, 3, "casa@posta.it");
                Assert.Null(Error(grid, 3));

                AppHelper.GetProject().AnswerService.EmailSentEthernet = "1";
                // Turning notification off also sets the answering service's Ethernet mail and the
                // temperature diagnostics to "0". It clears the description error as well.
                Edit(grid, 1, 0);
                Assert.Equal("0", AppHelper.GetProject().AnswerService.EmailSentEthernet);
                Assert.Equal("0", AppHelper.GetProject().TempControl.TemperatureControlDiagnostics);
                Assert.Null(Error(grid, 2));
            });
        }

        [Fact]
        public void MyHomePortalChecksTheContractAndCountsItsAuxiliaries()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                BTPropertyGrid grid = Page("myHomePortal");
                Edit(grid, 1, 1);
                // Once the portal is enabled, an empty contract is an error.
                Assert.Equal(Lang.validator_message_errorContract, Error(grid, 2));
                Edit(grid, 2, "999999");
                Assert.Null(Error(grid, 2));

                // Each click of the first button adds an auxiliary and selects its row. The rows
                // start at id BitNumber, so two clicks select 1 + BitNumber.
                Click(0);
                Click(0);
                Assert.Equal(1 + MyHomePortalPropertyGrid.BitNumber, grid.SelectedPropertyEnumerator.Property.Id);
                // The second button removes the selected auxiliary. The selection goes back to
                // BitNumber and one auxiliary remains.
                Click(1);
                Assert.Equal(MyHomePortalPropertyGrid.BitNumber, grid.SelectedPropertyEnumerator.Property.Id);
                Assert.Equal(1, AppHelper.GetProject().MyHomePortal.Auxiliaries.Count);
            });
        }

        [Fact]
        public void IdentifierAndAddressStayInTheirRanges()
        {
            StartTests.RunProgram(() =>
            {
                NewProject("Casa");
                // The identifier accepts up to 10000. The address accepts digits only, up to 95.
                Assert.False(Page("univocalIdentifier").FindProperty(1).Property.Value.Validator.Check("10001", true));
                Assert.True(Page("univocalIdentifier").FindProperty(1).Property.Value.Validator.Check("10000", true));
                Assert.False(Page("address").FindProperty(1).Property.Value.Validator.Check("96", true));
                Assert.False(Page("address").FindProperty(1).Property.Value.Validator.Check("9a", true));
                Assert.True(Page("address").FindProperty(1).Property.Value.Validator.Check("95", true));
            });
        }
    }
}
