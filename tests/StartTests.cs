/*
 * Starts the real configurator program once per test and checks project behaviour end to end.
 * RunProgram runs Start and then the test's job on a separate STA thread, always disposing the
 * windows and managers afterwards, and rethrows any failure on the test thread. The tests cover
 * creating a project, saving and reopening it, refusing a file that is not a project, reporting a
 * damaged one, and marking a page invalid. NamedProjectNode and NamedProjectGrid supply a page
 * whose validity depends only on whether the project name is empty.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.BTConfigNodes;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using Xunit;

namespace calravia.tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts the program on a thread of its own, as WSConfig.exe does, runs the job there and
        /// closes the program's windows and managers.
        /// </summary>
        internal static void RunProgram(Action job)
        {
            // Written on the program thread and read only after Join, so the test thread sees the
            // final value.
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    Start();
                    job();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    // Runs even when Start or the job fails, so the next test starts with no
                    // windows or managers left over.
                    AppHelper.AppMainForm?.Dispose();
                    AppHelper.AppStartMenuForm?.Dispose();
                    AppHelper.UninitManagers();
                }
            });
            // Windows Forms needs a single-threaded apartment for its windows and dialogs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static void Start()
        {
            // Both are set before any folder is asked for.
            AppFolderManager.Brand = "calraviaTests";
            AppFolderManager.SwFriendlyNameWithVersion = "folders";
            foreach (string dll in new[] { AppAttributes.ResourcesDllName, "TreeNodes.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(Application.StartupPath, dll), true);
            Directory.CreateDirectory(AppFolderManager.GetFolder(FolderTypes.IniFolder));
            string ini = Path.Combine(AppFolderManager.GetFolder(FolderTypes.IniFolder), "startTests.ini");
            // The old ini is deleted so every run starts from a freshly created one.
            File.Delete(ini);
            IniFileManager.CreateIni(ini);
            LogManager.CreateLogFile(0, "startTests");
            Hashtable attributes = calravia.WSConfig.Program.ReadSettings(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WSConfig.settings"));
            BTConfigNodesParser parser = BTConfigNodesParser.GetInstance();
            // Start must return 0 here, or the job does not run.
            Assert.Equal(0, WSConfigurator.Start(attributes, false, parser.GetNodeList(), parser.GetEntityList()));
        }

        private static void NewProject(string name)
        {
            AppFolderManager.InitAppFolders(0);
            AppHelper.Controller.InitProject(name);
        }

        [Fact]
        public void NewProjectSavedAndOpenedComesBackWithItsName()
        {
            RunProgram(() =>
            {
                NewProject("Casa");
                Assert.Equal("Casa", AppHelper.TreeManager.GetTreeView.Nodes[0].Text);
                // A new project's root gets six child pages.
                Assert.Equal(6, AppHelper.TreeManager.GetTreeView.Nodes[0].Nodes.Count);
                AppHelper.GetProject().ProjectName = "Villa";
                AppHelper.GetProject().ReportModifications();
                ProjectFileManager files = ProjectFileManager.GetInstance(null, null);
                Assert.True(files.IsModified());
                // The file name is a folder, so answering Yes on exit leaves Exit returning false
                // and the project still modified.
                files.SetFileName(Path.GetTempPath());
                Assert.Equal(2, WebPagesTests.Answer(DialogResult.Yes, () => Assert.False(AppHelper.Controller.Exit(true))));
                Assert.True(files.IsModified());

                string file = Path.Combine(Path.GetTempPath(), "startTests.wscfg");
                files.SetFileName(file);
                bool cancel, no;
                files.Save(AppHelper.AppMainForm, false, false, out cancel, out no);
                Assert.False(cancel || files.IsModified());

                NewProject("Other");
                // The saved file is placed where Open with OnUpload reads from, under the Data
                // folder and the configuration zip's name.
                File.Copy(file, Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName));
                string opened;
                Assert.True(files.Open(ProjectFileManager.OpenProjectMode.OnUpload, out opened));
                // An empty name builds the tree from the opened data, so the saved name "Villa"
                // comes back.
                AppHelper.Controller.InitProject(string.Empty);
                Assert.Equal("Villa", AppHelper.GetProject().ProjectName);
                Assert.Equal("Villa", AppHelper.TreeManager.GetTreeView.Nodes[0].Text);
            });
        }

        [Fact]
        public void FileThatIsNotAProjectIsRefusedWithItsMessage()
        {
            RunProgram(() =>
            {
                NewProject("Casa");
                // Plain text where a zip is expected makes Open throw, with the
                // unableToOpenProject code.
                File.WriteAllText(Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName), "not a project");
                string opened;
                BTException error = Assert.Throws<BTException>(() => ProjectFileManager.GetInstance(null, null).Open(ProjectFileManager.OpenProjectMode.OnUpload, out opened));
                Assert.Equal((int)ErrorCodes.unableToOpenProject, error.ErrorCode);
            });
        }

        [Fact]
        public void DamagedProjectIsReportedAndNotBuilt()
        {
            RunProgram(() =>
            {
                NewProject("Casa");
                string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, AppAttributes.ConfXml), ModelTests.DamagedConf);
                // A zip with the default password holding the damaged XML, so Open succeeds and
                // the damage only shows when InitProject builds from it.
                new ICSharpCode.SharpZipLib.Zip.FastZip { Password = AppAttributes.DefaultPwd }.CreateZip(Path.Combine(AppFolderManager.GetFolder(FolderTypes.Data), AppAttributes.ZipConfFileName), folder, false, null);
                string opened;
                Assert.True(ProjectFileManager.GetInstance(null, null).Open(ProjectFileManager.OpenProjectMode.OnUpload, out opened));
                Assert.Equal(1, WebPagesTests.Answer(DialogResult.OK, () => AppHelper.Controller.InitProject(string.Empty)));
                // The tree keeps the current project's name, "Casa", instead of being rebuilt from
                // the damaged data.
                Assert.Equal("Casa", AppHelper.TreeManager.GetTreeView.Nodes[0].Text);
            });
        }

        [Fact]
        public void InvalidPageIsMarkedAndTheValidityFollows()
        {
            RunProgram(() =>
            {
                NewProject("Casa");
                NamedProjectNode page = new NamedProjectNode();
                AppHelper.TreeManager.AddSubNode(AppHelper.TreeManager.GetNodesFromName("root")[0], page, true);
                // The fifth status bar item carries the project validity text.
                ToolStripItem validity = AppHelper.AppMainForm.uiStatusBar.Items[4];

                AppHelper.GetProject().ProjectName = string.Empty;
                // Only the project name changes between the two checks, and that alone decides the
                // page's colour and the status text.
                AppHelper.Controller.CheckProjectValidity(this);
                Assert.Equal(Color.Red, page.GetNodeAttributes().TreeNodeImpl.ForeColor);
                Assert.Equal(Lang.statusBar_projectNotValid, validity.Text);

                AppHelper.GetProject().ProjectName = "Casa";
                AppHelper.Controller.CheckProjectValidity(this);
                Assert.NotEqual(Color.Red, page.GetNodeAttributes().TreeNodeImpl.ForeColor);
                Assert.Equal(Lang.statusBar_projectValid, validity.Text);
            });
        }

        /// <summary>A page that is in error while the project has no name.</summary>
        private class NamedProjectNode : BTTreeNode
        {
            internal NamedProjectNode() : base("named", "Named", "root", AppHelper.TreeManager.GetTreeImage("root"))
            {
            }

            /// <summary>
            /// _view is set only by BuildNode, so DrawNode and CheckValidity need BuildNode to have
            /// run first.
            /// </summary>
            internal override IBTView View { get { return _view; } }
            internal override NodeAttributes GetNodeAttributes() { return _nodeAtt; }
            internal override void InitNode() { }
            internal override void DefineNodeDependencies() { }
            internal override void BuildNode() { _view = new NamedProjectGrid(_imageList); }
            internal override void DrawNode() { _view.Draw(_nodeAtt.Label); }

            internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
        }

        private class NamedProjectGrid : WSPropertyGrid
        {
            internal NamedProjectGrid(ImageList imageList) : base("named", imageList)
            {
            }

            public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
            {
                // The grid's own status is cleared on each check, so errors from an earlier check
                // never linger.
                nodeStatus = CurrentNodeStatus;
                nodeStatus.ResetAll();
                // Only an exactly empty name is an error; a null name adds no error.
                if (AppHelper.GetProject().ProjectName == string.Empty)
                    nodeStatus.AddErrorInternal("1", Lang.validator_message_errorEmptyValue);
                return !nodeStatus.HasErrors();
            }
        }
    }
}
