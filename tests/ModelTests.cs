/*
 * Tests the configurator's project model without its windows. Start resets the static settings
 * (brand, folders, log, attributes, language, entity list) and rebuilds the ProjectXMLManager
 * singleton. It then plants that manager and the email manager in AppHelper, where the model looks
 * them up. The round-trip tests edit a new project, save it, copy the saved files into the
 * temporary folder and open them again from there. They compare the written XML before and after.
 * Other tests cover mail.conf for each authentication type, packing and unpacking the files sent
 * to the device, converting an older ver_xml, and the error code of a damaged conf.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.common.utils;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using Xunit;

// The model keeps its state in statics (folders, project, entities): its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace calravia.tests
{
    public class ModelTests
    {
        /// <summary>
        /// Entity names for a standard project. Start stores them in
        /// GenericUtilities.ConfigEntities before the project is built.
        /// </summary>
        static readonly List<string> Standard = new List<string> { "general", "language", "clock", "lan", "email", "safeCameras",
            "piAddress", "passwordOpen", "ipEnabling", "remoteAccess", "openBlock", "answerService", "keyObjects", "myHomePortal",
            "toSession", "users", "scenarios", "lights", "automation", "tempControl", "alarms", "cameras", "appliances" };

        /// <summary>
        /// Entity names for the Omz variant. Several replace their standard counterpart, and the
        /// Omz test casts Scenarios and TempControl to the Omz node types that follow from them.
        /// </summary>
        static readonly List<string> Omz = new List<string> { "general", "language", "lan", "email", "openBlockOmz", "homePage", "scenariosOmz",
            "lightsOmz", "automationOmz", "tempControlOmz", "alarmsOmz", "camerasOmz" };

        /// <summary>
        /// Every test calls this first, because the model's state is static and would otherwise
        /// carry over from the previous test.
        /// </summary>
        static ProjectXMLManager Start(List<string> entities)
        {
            AppFolderManager.Brand = "calraviaTests";
            AppFolderManager.SwFriendlyNameWithVersion = "folders";
            LogManager.CreateLogFile(0, "modelTests");
            AppFolderManager.InitAppFolders(0);
            // Application.StartupPath is the folder of the process's executable, which under a
            // test runner is the runner's folder. The resources DLL is copied there from the test
            // assembly's folder, overwriting any earlier copy.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AppAttributes.ResourcesDllName),
                      Path.Combine(Application.StartupPath, AppAttributes.ResourcesDllName), true);
            AppAttributes.SoftwareFriendlyName = "WSConfig";
            AppAttributes.AppVersion = "1.2.3";
            AppAttributes.DeviceFriendlyName = "F454";
            GenericUtilities.AppLanguage = "en";
            GenericUtilities.ConfigEntities = entities;
            // Drops any instance a previous test left, so the one returned next is built after the
            // settings above.
            ProjectXMLManager.ReleaseInstance();
            ProjectXMLManager xml = ProjectXMLManager.GetInstance();
            // An empty subscriber, so the event has a handler while no window reacts to it.
            xml.XMLModified += () => { };
            // The managers the model reaches through AppHelper, as the program's start sets them.
            typeof(AppHelper).GetField("_projectXMLManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, xml);
            // The fields are private statics reached by name. If one is renamed, GetField returns
            // null and SetValue throws a NullReferenceException.
            typeof(AppHelper).GetField("_emailNotificationManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, EmailNotificationManager.GetInstance());
            return xml;
        }

        /// <summary>Saves the project and opens it again from the temporary folder, as an opened file is.</summary>
        static void SaveAndReopen(ProjectXMLManager xml)
        {
            // The project and the email manager both save before copying, so the files copied
            // below are the current ones.
            xml.Save();
            EmailNotificationManager.GetInstance().Save();
            string temp = AppFolderManager.GetFolder(FolderTypes.TempFolder);
            File.Copy(Path.Combine(AppFolderManager.GetFolder(FolderTypes.configuratorFolder), "conf.xml"), Path.Combine(temp, "conf.xml"), true);
            // Every file of the email container goes along with conf.xml, so the reopened project
            // finds its mail files next to it.
            foreach (string file in Directory.GetFiles(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotification)))
                File.Copy(file, Path.Combine(temp, Path.GetFileName(file)), true);
            xml.SetTmpXmlResources();
            // An empty name opens what SetTmpXmlResources pointed at in the temporary folder. The
            // tests use a name when they start a new project instead.
            xml.InitProject("");
        }

        /// <summary>Checks that the reopened project writes what was saved, and that each section (or each one named)
        /// differs from a new project's.</summary>
        static void AssertRoundTrip(List<string> entities, Action<WSConfigProject> edit, params string[] sections)
        {
            ProjectXMLManager xml = Start(entities);
            xml.InitProject("Villa");
            // Parse can return several sibling elements. They are wrapped in one root because
            // XElement.Parse needs exactly one.
            XElement fresh = XElement.Parse("<c>" + AppHelper.GetProject().Parse() + "</c>");
            edit(AppHelper.GetProject());
            string saved = AppHelper.GetProject().Parse();

            SaveAndReopen(xml);
            SaveAndReopen(xml); // a second save writes over the first one's files

            // The reopened project must serialize to exactly the string it had before the first
            // save.
            Assert.Equal(saved, AppHelper.GetProject().Parse());
            XElement edited = XElement.Parse("<c>" + saved + "</c>");
            // Each child of every setup and pagine_web element counts as a section.
            foreach (XElement section in edited.Descendants("setup").Concat(edited.Descendants("pagine_web")).SelectMany(e => e.Elements()))
            {
                // && binds tighter than ||, so scs, keyobjects and servizi are always skipped.
                // When names are passed, any other unnamed section is skipped too. The Omz test
                // passes eight names, so only those are checked.
                if (section.Name == "scs" || section.Name == "keyobjects" || section.Name == "servizi" ||
                    sections.Length > 0 && !sections.Contains(section.Name.LocalName))
                    continue;
                // FirstOrDefault gives null when a new project lacks the section. XNode.DeepEquals
                // is false for null against an element, so such a section passes.
                XElement before = fresh.Descendants(section.Name).FirstOrDefault();
                Assert.False(XNode.DeepEquals(before, section), section.Name + " keeps its default");
            }
        }

        [Fact]
        public void ProjectComesBackWithEverySection()
        {
            // The trust file is written to the system temporary folder under the same name that
            // TlsTrustFile is set to below. It is then handed to the email manager's vault.
            string cert = Path.Combine(Path.GetTempPath(), "ca.pem");
            File.WriteAllText(cert, "certificate");
            AssertRoundTrip(Standard, p =>
            {
                p.ProjectName = "Seaside";
                // These indices and values only need to differ from a new project's, so that each
                // section fails the default check if it is lost.
                p.Language.ToXmlLanguage(1);
                p.Clock.ToXmlTimeZone(14);
                p.Clock.ToXmlClockMode(1);
                p.Lan.IpAddress.SetValues(10, 0, 0, 7);
                p.Lan.PrimaryDNS.SetValues(8, 8, 8, 8);
                p.Email.Enabling = "1";
                p.Email.AdressersEmail = "owner@example.org";
                p.Email.Notification = new EmailNotification { AccountDescription = "Home", SMTPServerAddress = "smtp.example.org",
                    Port = "587", SendersEmail = "sender@example.org", User = "mailer", Password = "secret", TlsTrustFile = "ca.pem",
                    Tls = EmailNotification.EnablingStates.On, StartTls = EmailNotification.EnablingStates.On };
                p.Email.ToXmlAuthenticationType(3);
                AppHelper.EmailManager.TransferFileToVault(cert);
                p.SafeCamera.Enabling = "1";
                p.SafeCamera.Password = "cam12";
                p.PiAddress.Address = "12";
                p.PasswordOpen.Open = "98765";
                // List sections get one entry each. That is enough for their XML to differ from
                // the empty default.
                p.IpEnabling.Add();
                p.RemoteAccess.RemoteAccessChannel = "3";
                p.RemoteAccess.RemoteAccessActuator = "45";
                p.OpenBlock.Add("*1*1*12##");
                p.AnswerService.Service.AnsweringService = "1";
                p.AnswerService.Aux = "2";
                p.AnswerService.AddEntrancePanel();
                p.MyHomePortal.PortalEnablingMode = "1";
                p.MyHomePortal.Contract = "C123";
                p.MyHomePortal.AddAuxiliary();
                p.ToSession.ToXmlSessionTimeout(3);
                p.Users.UserLogin = "guest";
                p.Users.AdministratorPassword = "adm1n";
                // Two scenario pages, the first unnamed, hold one standard and one PPT scenario.
                // Both kinds must survive the round trip.
                p.Scenarios.AddPage("");
                p.Scenarios.Pages[0].AddScenario(new StandardScenario("Evening") { UnitAddress = "*0*1*11##" });
                p.Scenarios.AddPage("Night");
                p.Scenarios.Pages[1].AddScenario(new PPTScenario("Party") { Number = "4" });
                p.Lights.AddPage("Ground floor");
                Light light = new Light("Hall") { Address = "*1*1*21##" };
                light.SetType("1");
                p.Lights.Pages[0].AddLight(light);
                p.Automation.AddPage("");
                p.Automation.Pages[0].AddAutomation(new Automation("Blind") { Address = "*2*1*31##" });
                p.TempControl.TemperatureControlDiagnostics = "1";
                p.TempControl.AddControlUnit(WSConfigProject.TempControlNode.ControlUnitTypes.Zones99);
                // The zone is added to the control unit created on the line above, so that unit
                // must exist first.
                p.TempControl.AddControlUnitZone(p.TempControl.ControlUnits[0], true);
                p.TempControl.AddNotControlledZone();
                p.TempControl.AddExternalProbeZone();
                p.Alarms.AddAuxiliary();
                p.Alarms.AddZone();
                p.Cameras.AddCamera();
                p.Appliances.AddAppliance();
            });
            // The authentication type was set through index 3 above. After both reopens it must
            // read back as StartTls_Login.
            Assert.Equal(EmailNotification.AuthenticationTypes.StartTls_Login, AppHelper.GetProject().Email.Notification.AuthenticationType);
        }

        [Fact]
        public void OmzProjectComesBackWithEverySection()
        {
            AssertRoundTrip(Omz, p =>
            {
                p.OpenBlock.Add("*1*1*12##");
                p.HomePage.AddWindDetector();
                p.HomePage.AddLuxLevelDetector();
                ((WSConfigProject.ScenariosOmzNode)p.Scenarios).AddPage("");
                p.Scenarios.Pages[0].AddScenario(new PPTScenario("Party") { Number = "4" });
                p.Lights.AddPage("");
                Light light = new Light("Hall") { Address = "5" };
                light.SetType("1");
                p.Lights.Pages[0].AddLight(light);
                p.Automation.AddPage("Blinds");
                p.Automation.Pages[0].AddAutomation(new Automation("Blind") { Address = "6" });
                WSConfigProject.TempControlOmzNode temp = (WSConfigProject.TempControlOmzNode)p.TempControl;
                temp.TemperatureControlDiagnostics = "1";
                temp.AddPage("");
                TempControl probe = new TempControl("Kitchen") { Address = "7" };
                probe.SetObjectType("1");
                temp.Pages[0].AddTempControl(probe);
                p.Alarms.AddZone();
                p.CamerasOmz.AddPage("");
                p.CamerasOmz.Pages[0].AddCamera(new OmzCamera("Gate") { Address = "http://127.0.0.1/cam" });
            }, "sicurezza", "home", "scenari", "illuminazione", "automatismi", "termo", "allarmi", "videocontrollo");
        }

        /// <summary>
        /// MemberData makes xUnit run the test once for each value of the authentication enum.
        /// </summary>
        [Theory]
        [MemberData(nameof(AuthenticationTypes))]
        public void MailConfComesBackForEachAuthentication(EmailNotification.AuthenticationTypes type)
        {
            ProjectXMLManager xml = Start(Standard);
            xml.InitProject("Villa");
            WSConfigProject project = AppHelper.GetProject();
            project.Email.Enabling = "1";
            EmailNotification sent = new EmailNotification { AccountDescription = "Home", SMTPServerAddress = "smtp.myhosting.it",
                Port = "25", SendersEmail = "sender@example.org", User = "user.rossi", Password = "secret", TlsTrustFile = "",
                Tls = EmailNotification.EnablingStates.Off, StartTls = EmailNotification.EnablingStates.On, AuthenticationType = type };
            project.Email.Notification = sent;

            // Save writes mail.conf into the email container. The read below is made after the
            // file is copied into the server mail folder.
            EmailNotificationManager.GetInstance().Save();
            string conf = Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotification), "mail.conf");
            File.Copy(conf, Path.Combine(AppFolderManager.GetFolder(FolderTypes.ServerMailConfigFiles), "mail.conf"), true);
            EmailNotification read = EmailNotificationManager.GetInstance().GetEmailNotificationEntity();

            Assert.Equal(type, read.AuthenticationType);
            // Comparing two arrays reports every differing field in one failure. The enum states
            // are compared through their names.
            Assert.Equal(new[] { sent.AccountDescription, sent.SMTPServerAddress, sent.Port, sent.SendersEmail, sent.Tls.ToString(), sent.StartTls.ToString() },
                         new[] { read.AccountDescription, read.SMTPServerAddress, read.Port, read.SendersEmail, read.Tls.ToString(), read.StartTls.ToString() });
            // User and password are compared only when an authentication type is used. Without
            // one, the file must hold a line that is exactly "auth none", since Contains on the
            // line array matches whole lines.
            if (type != EmailNotification.AuthenticationTypes.NoAuthentication)
                Assert.Equal(sent.User + sent.Password, read.User + read.Password);
            else
                Assert.Contains("auth none", File.ReadAllLines(conf));
        }

        public static IEnumerable<object[]> AuthenticationTypes()
        {
            // Array is non-generic, hence the Cast. Each value is wrapped in its own one-element
            // object[] row, as MemberData expects.
            return Enum.GetValues(typeof(EmailNotification.AuthenticationTypes)).Cast<object>().Select(t => new[] { t });
        }

        [Fact]
        public void FilesForTheDeviceUnpackBack()
        {
            Start(Standard);
            string temp = AppFolderManager.GetFolder(FolderTypes.TempFolder);
            ExtraFilesManager.InitFileManagementLists();
            // One extra file, mail.conf, waits in the download container. The configuration to
            // send is a single conf.xml listed in ConfZipContent.
            File.WriteAllText(Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotificationForDownload), "mail.conf"), "account default : Home");
            string conf = Path.Combine(AppFolderManager.GetFolder(FolderTypes.AddDevConf), "conf.xml");
            File.WriteAllText(conf, "<configuratore/>");
            AppAttributes.ConfZipContent = new List<MyZipEntry> { new MyZipEntry(conf, "") };

            bool cancel;
            // The out flag is not checked here. The assertions on the send list below show the
            // result.
            ExtraFilesManager.SetupExtraFilesToDownload(out cancel);
            ExtraFilesManager.AddConfToDownloadListFile();

            List<BTFileInfo> sent = AppController.MultiDeviceInfo[0].FileListTx;
            // Exactly two files must be queued for the device: first the extra, with directory
            // "6", then the configuration, which has no extra info. The ?. turns missing info into
            // null.
            Assert.Equal(new[] { "6", null }, sent.Select(f => f.ExtraXmlInfo?.Dir));
            // Single fails unless exactly one received entry is an extra. It is pointed at the
            // sent file, as if the device had returned it.
            BTFileInfo asked = AppController.MultiDeviceInfo[0].FileListRx.Single(f => f.IsExtra); // the device gives the extra back
            asked.Folder = sent[0].Folder;
            asked.Name = sent[0].Name;
            // Unpacking must put the extra's mail.conf into the temporary folder with its text
            // unchanged.
            ExtraFilesManager.ManageUploadedExtraFiles();
            Assert.Equal("account default : Home", File.ReadAllText(Path.Combine(temp, "mail.conf")));
            // The configuration travels as a zip with its own password. Unzipping conf.xml from it
            // must give back the file's text.
            Assert.Equal("<configuratore/>", File.ReadAllText(BTUtil.UnzipSingleFile(Path.Combine(sent[1].Folder, sent[1].Name), sent[1].Pwd, temp, "conf.xml", false, true)));
        }

        [Fact]
        public void OlderProjectIsConvertedOnOpen()
        {
            ProjectXMLManager xml = Start(Standard);
            xml.InitProject("Villa");
            xml.Save();
            string saved = Path.Combine(AppFolderManager.GetFolder(FolderTypes.configuratorFolder), "conf.xml");
            // The saved file is copied into the temporary folder with its version lowered, so it
            // opens as an older project.
            File.WriteAllText(Path.Combine(AppFolderManager.GetFolder(FolderTypes.TempFolder), "conf.xml"),
                              File.ReadAllText(saved).Replace("<ver_xml>1.0</ver_xml>", "<ver_xml>0.9</ver_xml>"));

            xml.SetTmpXmlResources();
            xml.InitProject("");
            xml.Save();

            Assert.Equal("Villa", AppHelper.GetProject().ProjectName);
            // After opening and saving again, the project keeps its name and is written back with
            // version 1.0.
            Assert.Contains("<ver_xml>1.0</ver_xml>", File.ReadAllText(saved));
        }

        /// <summary>A conf.xml that has its version but lacks the rest of a project.</summary>
        internal const string DamagedConf = "<configuratore><ver_xml>1.0</ver_xml><setup><generale><nome>x</nome></generale></setup></configuratore>";

        [Fact]
        public void DamagedProjectReportsItsErrorCode()
        {
            ProjectXMLManager xml = Start(Standard);
            File.WriteAllText(Path.Combine(AppFolderManager.GetFolder(FolderTypes.TempFolder), "conf.xml"),
                              DamagedConf);
            xml.SetTmpXmlResources();

            // Assert.Throws requires exactly BTException, not a derived type. Opening is expected
            // to fail because the file has only its version and a name.
            BTException error = Assert.Throws<BTException>(() => xml.InitProject(""));

            Assert.Equal((int)ErrorCodes.thinConsistentProject, error.ErrorCode);
            // Start set the language to English, so the message is compared in English.
            Assert.Equal("The project is incomplete: parts of its configuration are missing or damaged.", ErrorCodeManager.GetErrorMessage(error));
        }
    }
}
