/*
 * Keeps the configurator's project as one shared in-memory model of the device configuration XML
 * and turns that model back into XML text. Build takes a loaded XmlDocument and keeps it in a
 * static field. It then builds a tree of nested node objects for the version, creator, setup and
 * web-page sections; each constructor reads its own part of the document and asks
 * GenericUtilities.CheckIfEntityEnabled which optional sections exist. The shortcut properties
 * walk that tree to hand editors a specific node, which they change in place, and Parse walks the
 * same tree so that each node writes its own XML fragment. GetInstance must come before Build, and
 * Build before any shortcut property or Parse, because all of them read state that Build sets.
 */
#region Using Directives

using calravia.Common.Entities.Configurators;
using calravia.common.ResManager;
using calravia.common.utils;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.Plugins.OpenFrame;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Exceptions = calravia.common.Exceptions;

#endregion

namespace calravia.WSConfig.Configurator.Project
{
	/// <summary>
	/// Class that models a WSConfig Project.
	/// </summary>
	[SuppressMessage ( "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable" )]
	[SuppressMessage ( "Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed" )]
	internal class WSConfigProject
	{
		#region Constants

		private const string space = "";
		private const string doubleSpace = "";
		private const string tripleSpace = "";

		#endregion

		#region Delegates

		/// <summary>
		/// "Project modified" event handler.
		/// </summary>
		internal delegate void ProjectModifiedEventHandler();

		#endregion

		#region Events

		/// <summary>
		/// "Project modified" event.
		/// </summary>
		internal event ProjectModifiedEventHandler ProjectModified;

		#endregion

		#region Fields

		/// <summary>
		/// Serializes the check-and-create step in GetInstance, so that two threads asking at once
		/// still end up sharing one instance.
		/// </summary>
		private static readonly object _lockObj = new object();
		/// <summary>
		/// The single shared project. GetInstance creates it on first use and ResetProject clears
		/// it.
		/// </summary>
		private static WSConfigProject _instance;
		/// <summary>
		/// The document handed to Build. SCSNode.Parse reads several values straight from here
		/// instead of from the model, so these values must stay in the document for as long as the
		/// project is in use.
		/// </summary>
		private static XmlDocument _xmlDocument;
		/// <summary>
		/// Static, so the name survives a ResetProject. The constructor, Build and the ProjectName
		/// setter write it. Build reads it only to decide whether to take the name from the XML.
		/// </summary>
		private static string _projectName;

		#endregion

		#region Constructors

		/// <summary>
		/// Stores only the project name. The node tree is built later by Build, so a fresh instance
		/// has null Setup and WebPages until then.
		/// </summary>
		private WSConfigProject ( string projectName )
		{
			WSConfigProject._projectName = projectName;
			return;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the shared project and creates it on first call. Once an instance exists, the
		/// projectName argument of later calls is ignored, so a new name takes effect only after
		/// ResetProject.
		/// </summary>
		internal static WSConfigProject GetInstance ( string projectName )
		{
			lock ( _lockObj )
			{
				// The null-coalescing assignment creates the instance only when none exists, and
				// it runs inside the lock, so concurrent first calls cannot create two instances.
				return WSConfigProject._instance ?? ( WSConfigProject._instance = new WSConfigProject ( projectName ) );
			}
		}

		/// <summary>
		/// Drops the shared instance so that the next GetInstance builds a new one. The static
		/// document and project name are left as they are.
		/// </summary>
		public static void ResetProject ( )
		{
			WSConfigProject._instance = null;
		}

		/// <summary>
		/// Raises ProjectModified and tells the caller whether anyone was listening. It returns
		/// false when there are no subscribers, because invoking a null delegate would throw.
		/// </summary>
		internal bool ReportModifications ( )
		{
			if ( ProjectModified == null )
			{
				return false;
			}

			ProjectModified ( );
			return true;
		}

		/// <summary>
		/// Loads the model from xmlDocument. It stores the document, builds each top-level node in
		/// order, sets the language for new projects and writes a copy of the document to the
		/// temporary XML folder. Any failure on the way is logged and rethrown as a BTException
		/// with the thinConsistentProject code, so callers see one error type whatever went wrong
		/// inside.
		/// </summary>
		internal void Build ( XmlDocument xmlDocument, bool isNew )
		{
			try
			{
				// Must be set before anything else, because node code reached later, such as
				// SCSNode.Parse, reads the static document.
				WSConfigProject._xmlDocument = xmlDocument;
				XmlVersion = new XmlVersionNode ( WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/ver_xml" ) );
				// The creator values come from the running application's attributes, not from the
				// file, so a saved project always records the application that last wrote it.
				CreatorSW = new CreatorSWNode ( AppAttributes.SoftwareFriendlyName, AppAttributes.AppVersion );
				// A name given to GetInstance wins. Only when it is null or empty is the name read
				// from configuratore/setup/generale/nome. For example, opening with "" takes the
				// stored name, while "Home" keeps "Home".
				_projectName = string.IsNullOrEmpty ( _projectName ) ? _xmlDocument.SelectSingleNode ( @"configuratore/setup/generale/nome" ).InnerText : _projectName;
				Setup = new SetupNode ( AppAttributes.DeviceFriendlyName,
										_projectName,
										WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup" ) );
				WebPages = new WebPagesNode ( WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/pagine_web" ) );

				// Only for a new project is the language replaced by the application's UI
				// language, with '-' changed to '_' to match the stored codes. For example,
				// "zh-CN" becomes "zh_CN", which LanguageNode maps to simplified Chinese. This
				// needs Setup to be built already, since Language walks it.
				if ( isNew )
				{
					Language.LangCode = GenericUtilities.AppLanguage.Replace ( '-', '_' );
				}

				// Writes the document exactly as it was received, not the model, to a file named
				// by AppAttributes.ConfXml inside the temporary XML folder, as standard UTF-8.
				string file = System.IO.Path.Combine ( AppFolderManager.GetFolder ( FolderTypes.TemporaryXml ), AppAttributes.ConfXml );
				BTUtil.WriteXMLToFile ( xmlDocument, file, BTUtil.XMLSupportedEncoding.StandardUtf8, false );
			}

			catch ( Exception exception )
			{
				// The original exception reaches only the log. Callers get the generic error code.
				LogManager.LogException ( exception, @"[WSConfigProject][Build]" );
				throw new Exceptions.BTException ( (int) ErrorCodes.thinConsistentProject );
			}

			return;
		}

		/// <summary>
		/// Serializes the whole model by joining the four top-level fragments, each on its own
		/// line, in the same order Build created them. No enclosing root element is written here.
		/// Like Build, it logs any failure and turns it into a thinConsistentProject BTException.
		/// </summary>
		internal string Parse ( )
		{
			try
			{
				LogManager.Log ( @"[WSConfigProject][Parse]" );
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( XmlVersion.Parse ( ) );
				xml.AppendLine ( CreatorSW.Parse ( ) );
				xml.AppendLine ( Setup.Parse ( ) );
				xml.AppendLine ( WebPages.Parse ( ) );
				return xml.ToString ( );
			}

			catch ( Exception exception )
			{
				LogManager.LogException ( exception, @"[WSConfigProject][Parse]" );
				throw new Exceptions.BTException ( (int) ErrorCodes.thinConsistentProject );
			}
		}

		/// <summary>
		/// Sort order for home-page detectors, used by HomePageNode, which as a nested class can
		/// reach this private method. A wind detector always comes before a lux-level detector. Two
		/// detectors of the same kind, or of any other mix, are ordered by comparing their Id
		/// strings as text.
		/// </summary>
		private static int CompareDetector ( Detector x, Detector y )
		{
			if ( x is WindDetector && y is LuxLevelDetector )
			{
				return -1;
			}

			if ( x is LuxLevelDetector && y is WindDetector )
			{
				return 1;
			}

			return x.Id.CompareTo ( y.Id );
		}

		#endregion

		#region Properties

		/// <summary>
		/// Writable from outside the class but readable only inside it.
		/// </summary>
		internal string AppName
		{private get;set;
		}

		/// <summary>
		/// Set by Build and read by Parse. The private getter keeps it readable only inside this
		/// class.
		/// </summary>
		internal XmlVersionNode  XmlVersion
		{private get;set;
		}

		internal string AppVersion
		{private get;set;
		}

		/// <summary>
		/// Built in Build from the application attributes and written by Parse.
		/// </summary>
		internal CreatorSWNode CreatorSW
		{private get;set;
		}

		/// <summary>
		/// Root of the setup subtree. Most shortcut properties below search its NodeList.
		/// </summary>
		internal SetupNode Setup
		{private get;set;
		}

		/// <summary>
		/// Root of the web-page subtree. Unlike the other nodes it has a public getter, because
		/// HomePageNode reaches it through AppHelper.GetProject() to request free addresses.
		/// </summary>
		internal WebPagesNode WebPages
		{get;set;
		}

		/// <summary>
		/// Reads and writes the project name kept in the GeneralNode. This relies on the general
		/// entity being enabled, because otherwise the lookup finds no GeneralNode and the member
		/// access fails.
		/// </summary>
		internal string ProjectName
		{
			get
			{
				var generalNode = Setup.NodeList.Find ( n => n is GeneralNode ) as GeneralNode;
				return generalNode.ProjectName;
			}
			// Also updates the static name, so that a later Build on this class keeps the edited
			// name instead of reading the one in the XML.
			set
			{
				var generalNode = Setup.NodeList.Find ( n => n is GeneralNode ) as GeneralNode;
				generalNode.ProjectName = value;
				WSConfigProject._projectName = value;
			}
		}

		/// <summary>
		/// Returns the language child of the general node, or null when the language entity was
		/// disabled and no such child was created. Like ProjectName, it needs a GeneralNode to
		/// exist.
		/// </summary>
		internal LanguageNode Language
		{
			get
			{
				var generalNode = Setup.NodeList.Find ( n => n is GeneralNode ) as GeneralNode;
				return generalNode.NodeList.Find ( n => n is LanguageNode ) as LanguageNode;
			}
		}

		/// <summary>
		/// Returns the clock child of the general node, or null when the clock entity is disabled.
		/// </summary>
		internal ClockNode Clock
		{
			get
			{
				var generalNode = Setup.NodeList.Find ( n => n is GeneralNode ) as GeneralNode;
				return generalNode.NodeList.Find ( n => n is ClockNode ) as ClockNode;
			}
		}

		/// <summary>
		/// Returns the LAN settings under the ethernet node, or null when the lan entity is
		/// disabled. SetupNode always creates an EthernetNode, so the first lookup does not come
		/// back empty.
		/// </summary>
		internal LanNode Lan
		{
			get
			{
				var ethernetNode = Setup.NodeList.Find ( n => n is EthernetNode ) as EthernetNode;
				return ethernetNode.NodeList.Find ( n => n is LanNode ) as LanNode;
			}
		}

		/// <summary>
		/// Returns the e-mail settings under the ethernet node, or null when the email entity is
		/// disabled.
		/// </summary>
		internal EmailNode Email
		{
			get
			{
				var ethernetNode = Setup.NodeList.Find ( n => n is EthernetNode ) as EthernetNode;
				return ethernetNode.NodeList.Find ( n => n is EmailNode ) as EmailNode;
			}
		}

		/// <summary>
		/// Returns the secure-camera settings under the ethernet node, or null when that entity is
		/// disabled.
		/// </summary>
		internal SafeCamerasNode SafeCamera
		{
			get
			{
				var ethernetNode = Setup.NodeList.Find ( n => n is EthernetNode ) as EthernetNode;
				return ethernetNode.NodeList.Find ( n => n is SafeCamerasNode ) as SafeCamerasNode;
			}
		}

		/// <summary>
		/// Returns the PI address under the SCS node, or null when the piAddress entity is
		/// disabled.
		/// </summary>
		internal PiAddressNode PiAddress
		{
			get
			{
				var scsNode = Setup.NodeList.Find ( n => n is SCSNode ) as SCSNode;
				return scsNode.NodeList.Find ( n => n is PiAddressNode ) as PiAddressNode;
			}
		}

		/// <summary>
		/// Returns the open-password node under the security node, or null when passwordOpen is
		/// disabled.
		/// </summary>
		internal PasswordOpenNode PasswordOpen
		{
			get
			{
				var securityNode = Setup.NodeList.Find ( n => n is SecurityNode ) as SecurityNode;
				return securityNode.NodeList.Find ( n => n is PasswordOpenNode ) as PasswordOpenNode;
			}
		}

		/// <summary>
		/// Returns the IP range list under the security node, or null when ipEnabling is disabled.
		/// </summary>
		internal IpEnablingNode IpEnabling
		{
			get
			{
				var securityNode = Setup.NodeList.Find ( n => n is SecurityNode ) as SecurityNode;
				return securityNode.NodeList.Find ( n => n is IpEnablingNode ) as IpEnablingNode;
			}
		}

		/// <summary>
		/// Returns the remote-access settings under the security node, or null when remoteAccess is
		/// disabled.
		/// </summary>
		internal RemoteAccessNode RemoteAccess
		{
			get
			{
				var securityNode = Setup.NodeList.Find ( n => n is SecurityNode ) as SecurityNode;
				return securityNode.NodeList.Find ( n => n is RemoteAccessNode ) as RemoteAccessNode;
			}
		}

		/// <summary>
		/// Accepts either variant, because SecurityNode creates at most one of them. The cast works
		/// for both, since OpenBlockOmzNode derives from OpenBlockNode.
		/// </summary>
		internal OpenBlockNode OpenBlock
		{
			get
			{
				var securityNode = Setup.NodeList.Find ( n => n is SecurityNode ) as SecurityNode;
				return securityNode.NodeList.Find ( n => ( n is OpenBlockNode ) || ( n is OpenBlockOmzNode ) ) as OpenBlockNode;
			}
		}

		/// <summary>
		/// Key objects sit directly in the setup list. The result is null when the keyObjects
		/// entity is disabled.
		/// </summary>
		internal KeyObjectsNode KeyObjects
		{
			get
			{
				return Setup.NodeList.Find ( n => n is KeyObjectsNode ) as KeyObjectsNode;
			}
		}

		/// <summary>
		/// Sits directly in the setup list. The result is null when the answerService entity is
		/// disabled.
		/// </summary>
		internal AnswerServiceNode AnswerService
		{
			get
			{
				return Setup.NodeList.Find ( n => n is AnswerServiceNode ) as AnswerServiceNode;
			}
		}

		/// <summary>
		/// Sits directly in the setup list. ServiceNode.Parse reads it through the project to
		/// decide the portal flag.
		/// </summary>
		internal MyHomePortalNode MyHomePortal
		{
			get
			{
				return Setup.NodeList.Find ( n => n is MyHomePortalNode ) as MyHomePortalNode;
			}
		}

		/// <summary>
		/// Web-page sections sit directly in WebPages.NodeList. Each of these getters returns null
		/// when its entity was not enabled.
		/// </summary>
		internal ToSessionNode ToSession
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is ToSessionNode ) as ToSessionNode;
			}
		}

		internal UsersNode Users
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is UsersNode ) as UsersNode;
			}
		}


		internal HomePageNode HomePage
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is HomePageNode ) as HomePageNode;
			}
		}

		/// <summary>
		/// The Omz variant derives from ScenariosNode, so the cast keeps it. The same holds for the
		/// lights, automation, temperature-control and alarms getters below.
		/// </summary>
		internal ScenariosNode Scenarios
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is ScenariosNode || n is ScenariosOmzNode ) as ScenariosNode;
			}
		}

		internal LightsNode Lights
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is LightsNode || n is LightsOmzNode ) as LightsNode;
			}
		}

		internal AutomationNode Automation
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is AutomationNode || n is AutomationOmzNode ) as AutomationNode;
			}
		}

		internal TempControlNode TempControl
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is TempControlNode || n is TempControlOmzNode ) as TempControlNode;
			}
		}


		internal AlarmsNode Alarms
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is AlarmsNode || n is AlarmsOmzNode ) as AlarmsNode;
			}
		}

		/// <summary>
		/// CamerasOmzNode does not derive from CamerasNode, so the cast would drop it. That is why
		/// the Omz variant has its own getter.
		/// </summary>
		internal CamerasNode Cameras
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is CamerasNode ) as CamerasNode;
			}
		}


		internal CamerasOmzNode CamerasOmz
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is CamerasOmzNode ) as CamerasOmzNode;
			}
		}

		internal AppliancesNode Appliances
		{
			get
			{
				return WebPages.NodeList.Find ( n => n is AppliancesNode ) as AppliancesNode;
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Shared contract of every node in the tree. Parse returns the node's XML fragment as
		/// text, written without a trailing newline because parents append each fragment with
		/// AppendLine. An empty string means "write nothing", and SetupNode and WebPagesNode check
		/// for it.
		/// </summary>
		internal interface INodeEntity
		{
			string Parse ( );
		}

		/// <summary>
		/// Holds the configuration format version read from ver_xml and writes it back unchanged.
		/// </summary>
		internal class XmlVersionNode : INodeEntity
		{
			#region Fields

			internal string Version;

			#endregion

			#region Constructors

			internal XmlVersionNode ( XmlNode node )
			{
				try
				{
					// A missing ver_xml element gives a null node. The resulting exception is
					// turned into an internalError BTException, like in the other constructors
					// with this try/catch.
					Version = node.InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.Append ( @"<ver_xml>" + Version + @"</ver_xml>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Carries the name and version of the software writing the file. Build fills it from the
		/// application attributes, so it ignores the value stored in the loaded document.
		/// </summary>
		internal class CreatorSWNode : INodeEntity
		{
			#region Fields

			internal string AppName;
			internal string AppVersion;

			#endregion

			#region Constructors

			internal CreatorSWNode ( string appName, string appVersion )
			{
				try
				{
					AppName = appName;
					AppVersion = appVersion;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<creator_sw>" );
				xml.AppendLine ( @"<name>" + AppName + @"</name>" );
				xml.AppendLine ( @"<ver_sw>" + AppVersion + @"</ver_sw>" );
				xml.Append ( @"</creator_sw>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Container for the setup section. It holds its child nodes in the order they are written
		/// back.
		/// </summary>
		internal class SetupNode : INodeEntity
		{
			#region Fields

			internal List<INodeEntity> NodeList = new List<INodeEntity>();

			#endregion

			#region Constructors

			/// <summary>
			/// Ethernet, SCS, security and service are always created. General, answering service,
			/// key objects and portal depend on their entity flags. Order matters here:
			/// AnswerServiceNode is given the ServiceNode that was added just before it, so the
			/// service node must be created first.
			/// </summary>
			internal SetupNode ( string deviceName, string projectName, XmlNode node )
			{
				try
				{
					if ( GenericUtilities.CheckIfEntityEnabled ( @"general" ) )
					{
						NodeList.Add ( new GeneralNode ( deviceName, projectName, node.SelectSingleNode ( @"generale" ) ) );
					}

					NodeList.Add ( new EthernetNode ( node.SelectSingleNode ( @"ethernet" ) ) );
					NodeList.Add ( new SCSNode ( node.SelectSingleNode ( @"scs" ) ) );
					NodeList.Add ( new SecurityNode ( node.SelectSingleNode ( @"sicurezza" ) ) );
					NodeList.Add ( new ServiceNode ( node.SelectSingleNode ( @"servizi" ) ) );
					if ( GenericUtilities.CheckIfEntityEnabled ( @"answerService" ) )
					{
						// The Find runs on the list built so far, which already holds the
						// ServiceNode added above.
						NodeList.Add ( new AnswerServiceNode ( node.SelectSingleNode ( @"segreteria" ),
															   NodeList.Find ( n => n is ServiceNode ) as ServiceNode ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"keyObjects" ) )
					{
						NodeList.Add ( new KeyObjectsNode ( node.SelectSingleNode ( @"keyobjects" ) ) );
					}

					// The portal node is created even when the mhe element is absent.
					// MyHomePortalNode treats a null node as "portal off".
					if ( GenericUtilities.CheckIfEntityEnabled ( @"myHomePortal" ) )
					{
						NodeList.Add ( new MyHomePortalNode ( node.SelectSingleNode ( @"mhe" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Joins the children's fragments inside setup. Any child that returns an empty string
			/// is left out, which is how the ethernet and security groups with no enabled children,
			/// and a disabled portal, disappear from the output.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<setup>" );
				string node;
				foreach ( INodeEntity entity in NodeList )
				{
					node = entity.Parse ( );
					if ( !string.IsNullOrEmpty ( node ) )
					{
						xml.AppendLine ( node );
					}
				}

				xml.Append ( @"</setup>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The general section. It holds the device model name, the project name and the optional
		/// language and clock children.
		/// </summary>
		internal class GeneralNode : INodeEntity
		{
			#region Fields

			internal string DeviceName;
			internal string ProjectName;
			internal List<INodeEntity> NodeList = new List<INodeEntity>();

			#endregion

			#region Constructors

			/// <summary>
			/// deviceName and projectName come from Build, not from the XML, so the stored modello
			/// value is replaced by the running application's device name.
			/// </summary>
			internal GeneralNode ( string deviceName, string projectName, XmlNode node )
			{
				try
				{
					DeviceName = deviceName;
					ProjectName = projectName;
					if ( GenericUtilities.CheckIfEntityEnabled ( @"language" ) )
					{
						NodeList.Add ( new LanguageNode ( node.SelectSingleNode ( @"language" ) ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"clock" ) )
					{
						NodeList.Add ( new ClockNode ( node.SelectSingleNode ( @"clock" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<generale>" );
				xml.AppendLine ( @"<modello>" + DeviceName + @"</modello>" );
				xml.AppendLine ( @"<nome>" + ProjectName + @"</nome>" );
				foreach ( INodeEntity entity in NodeList )
				{
					xml.AppendLine ( entity.Parse ( ) );
				}

				xml.Append ( @"</generale>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Groups the optional LAN, e-mail and secure-camera children.
		/// </summary>
		internal class EthernetNode : INodeEntity
		{
			#region Fields

			internal List<INodeEntity> NodeList = new List<INodeEntity>();

			#endregion

			#region Constructors

			internal EthernetNode ( XmlNode node )
			{
				try
				{
					if ( GenericUtilities.CheckIfEntityEnabled ( @"lan" ) )
					{
						NodeList.Add ( new LanNode ( node.SelectSingleNode ( @"lan" ) ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"email" ) )
					{
						NodeList.Add ( new EmailNode ( node.SelectSingleNode ( @"email" ) ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"safeCameras" ) )
					{
						NodeList.Add ( new SafeCamerasNode ( node.SelectSingleNode ( @"secure_cam" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Returns an empty string when no child was enabled, so SetupNode omits the ethernet
			/// element altogether.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );

				if ( NodeList.Count == 0 )
				{
					return xml.ToString ( );
				}

				xml.AppendLine ( @"<ethernet>" );
				foreach ( INodeEntity entity in NodeList )
				{
					xml.AppendLine ( entity.Parse ( ) );
				}

				xml.Append ( @"</ethernet>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The SCS section. Only the optional PI address is modelled here; the other values are
		/// copied from the document at Parse time.
		/// </summary>
		internal class SCSNode : INodeEntity
		{
			#region Fields

			internal List<INodeEntity> NodeList = new List<INodeEntity>();

			#endregion

			#region Constructors

			internal SCSNode ( XmlNode node )
			{
				try
				{
					if ( GenericUtilities.CheckIfEntityEnabled ( @"piAddress" ) )
					{
						// The PI address sits two levels down, under coordinate_scs, inside the
						// scs node passed in.
						NodeList.Add ( new PiAddressNode ( node.SelectSingleNode ( @"coordinate_scs/indirizzo_pi" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Rebuilds both coordinate blocks by reading ack_scs, mylevel, diag_addr and the ai
			/// values straight from the static document Build stored. Changing these values
			/// therefore means changing that document. The PI address goes inside coordinate_scs,
			/// after diag_addr, when present.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<scs>" );
				xml.AppendLine ( @"<coordinate_scs>" );
				xml.AppendLine ( @"<ack_scs>" + WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup/scs/coordinate_scs/ack_scs" ).InnerText + @"</ack_scs>" );
				xml.AppendLine ( @"<mylevel>" + WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup/scs/coordinate_scs/mylevel" ).InnerText + @"</mylevel>" );
				xml.AppendLine ( @"<diag_addr>" + WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup/scs/coordinate_scs/diag_addr" ).InnerText + @"</diag_addr>" );
				if ( NodeList.Count != 0 )
				{
					xml.AppendLine ( NodeList [ 0 ].Parse ( ) );
				}

				xml.AppendLine ( @"</coordinate_scs>" );
				xml.AppendLine ( @"<coordinate_scs_ai>" );
				xml.AppendLine ( @"<ack_scs>" + WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup/scs/coordinate_scs_ai/ack_scs" ).InnerText + @"</ack_scs>" );
				xml.AppendLine ( @"<scs_addr>" + WSConfigProject._xmlDocument.SelectSingleNode ( @"configuratore/setup/scs/coordinate_scs_ai/scs_addr" ).InnerText + @"</scs_addr>" );
				xml.AppendLine ( @"</coordinate_scs_ai>" );
				xml.Append ( @"</scs>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Groups the optional password, IP enabling, remote access and open-block children.
		/// </summary>
		internal class SecurityNode : INodeEntity
		{
			#region Fields

			internal List<INodeEntity> NodeList = new List<INodeEntity>();

			#endregion

			#region Constructors

			internal SecurityNode ( XmlNode node )
			{
				try
				{
					if ( GenericUtilities.CheckIfEntityEnabled ( @"passwordOpen" ) )
					{
						NodeList.Add ( new PasswordOpenNode ( node.SelectSingleNode ( @"pwd_open" ) ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"ipEnabling" ) )
					{
						NodeList.Add ( new IpEnablingNode ( node.SelectSingleNode ( @"abilita_ip" ) ) );
					}

					if ( GenericUtilities.CheckIfEntityEnabled ( @"remoteAccess" ) )
					{
						NodeList.Add ( new RemoteAccessNode ( node.SelectSingleNode ( @"remoteaccess" ) ) );
					}

					// At most one open-block variant is created. When both flags are set, the
					// plain variant wins. Both read the same bloccoopen element.
					if ( GenericUtilities.CheckIfEntityEnabled ( @"openBlock" ) )
					{
						NodeList.Add ( new OpenBlockNode ( node.SelectSingleNode ( @"bloccoopen" ) ) );
					}

					else if ( GenericUtilities.CheckIfEntityEnabled ( @"openBlockOmz" ) )
					{
						NodeList.Add ( new OpenBlockOmzNode ( node.SelectSingleNode ( @"bloccoopen" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// An empty group returns "", so the sicurezza element is left out of the setup.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );

				if ( NodeList.Count == 0 )
				{
					return xml.ToString ( );
				}

				xml.AppendLine ( @"<sicurezza>" );
				foreach ( INodeEntity entity in NodeList )
				{
					xml.AppendLine ( entity.Parse ( ) );
				}

				xml.Append ( @"</sicurezza>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The service enabling flags. The answering-service flag is read only when that entity is
		/// enabled.
		/// </summary>
		internal class ServiceNode : INodeEntity
		{
			#region Fields

			internal string WebPages;
			internal string AnsweringService;

			#endregion

			#region Constructors

			internal ServiceNode ( XmlNode node )
			{
				try
				{
					WebPages = node.SelectSingleNode ( @"abil_pagine_web" ).InnerText;
					if ( GenericUtilities.CheckIfEntityEnabled ( @"answerService" ) )
					{
						AnsweringService = node.SelectSingleNode ( @"abil_segreteria" ).InnerText;
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Writes abil_segreteria only when a value was read. abil_portale is not read from the
			/// file; it is computed at write time.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<servizi>" );
				xml.AppendLine ( @"<abil_pagine_web>" + WebPages + @"</abil_pagine_web>" );
				if (!string.IsNullOrEmpty ( AnsweringService ) )
				{
					xml.AppendLine ( @"<abil_segreteria>" + AnsweringService + @"</abil_segreteria>" );
				}


				// The portal flag is "1" only when the myHomePortal entity is enabled and the
				// project's portal node reports mode "1". In every other case it is "0". This goes
				// through the shared project instance, so Parse must run after Build has created
				// it.
				var portalEnabled = "0";
				if(GenericUtilities.CheckIfEntityEnabled ( @"myHomePortal" ) && AppHelper.GetProject ( ).MyHomePortal.PortalEnablingMode == @"1")
				{
				    portalEnabled = "1";
				}
                 
                xml.AppendLine("<abil_portale>" + portalEnabled + "</abil_portale>");
				xml.Append ( @"</servizi>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The answering-service section. It holds fixed settings plus a variable list of entrance
		/// panels stored as numbered triples.
		/// </summary>
		internal class AnswerServiceNode : INodeEntity
		{
			#region Fields

			internal string Aux;
			internal string AddressLight;
			internal string Message;
			internal string NFoto;
			internal string EmailSentEthernet;
			internal string EmailSentModem;
			private readonly ServiceNode _service;
			private readonly List<EntrancePanel> _entrancePanels = new List<EntrancePanel>();

			#endregion

			#region Constructors

			/// <summary>
			/// Reads the six fixed children by name and then the panel triples addpeN, videopeN and
			/// livellopeN, for N counting from 1.
			/// </summary>
			internal AnswerServiceNode ( XmlNode node, ServiceNode service )
			{
				try
				{
					_service = service;
					Aux = node.SelectSingleNode ( @"aux" ).InnerText;
					AddressLight = node.SelectSingleNode ( @"addr_spia" ).InnerText;
					Message = node.SelectSingleNode ( @"messaggio" ).InnerText;
					NFoto = node.SelectSingleNode ( @"nfoto" ).InnerText;
					EmailSentEthernet = node.SelectSingleNode ( @"invioemaileth" ).InnerText;
					EmailSentModem = node.SelectSingleNode ( @"invioemailmodem" ).InnerText;

					// The panel count comes from the child count: six fixed children, then three
					// per panel. For example, 12 children give (12 - 6) / 3 = 2 panels, read as
					// addpe1..2, videope1..2 and livellope1..2. Integer division drops any
					// incomplete triple.
					int count = ( node.ChildNodes.Count - 6 ) / 3;
					for ( int i = 1; i <= count; i++ )
					{
						var panel = new EntrancePanel ( node.SelectSingleNode ( @"addpe" + i ).InnerText );
						panel.SurvCameraPresence = node.SelectSingleNode ( @"videope" + i ).InnerText;
						panel.Level = node.SelectSingleNode ( @"livellope" + i ).InnerText;
						_entrancePanels.Add ( panel );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Adds a panel at the lowest free address given by GetEntrancePanelFreeNumber.
			/// </summary>
			internal void AddEntrancePanel ( )
			{
				EntrancePanels.Add ( new EntrancePanel ( GetEntrancePanelFreeNumber ( ) ) );
				return;
			}

			/// <summary>
			/// Returns the lowest address from 0 to 95 that no panel uses yet, or -1 when all 96
			/// are taken. Each panel's Address is parsed as an int, so a non-numeric address throws
			/// here.
			/// </summary>
			private int GetEntrancePanelFreeNumber ( )
			{
				for ( int i = 0; i <= 95; i++ )
				{
					int numToCheck = i;
					if ( !_entrancePanels.Exists ( ep => int.Parse ( ep.Address ) == numToCheck ) )
					{
						return i;
					}
				}

				return -1;
			}

			/// <summary>
			/// Compares numerically, so an address stored as "07" matches 7.
			/// </summary>
			internal bool CheckIfEntrancePanelAddressUsed ( int address )
			{
				return _entrancePanels.Exists ( ep => int.Parse ( ep.Address ) == address );
			}

			/// <summary>
			/// Turns the stored light address into a readable description through
			/// AutomationAddressUtility. An empty address gives an empty string without creating
			/// the utility.
			/// </summary>
			internal string FromXmlAddress ( )
			{
				if ( !string.IsNullOrEmpty ( AddressLight ) )
				{
					var utility = new AutomationAddressUtility ( GenericUtilities.AppLanguage,
																 Lang.ResXResourceManager.TextID,
																 LogManager.GetLogLevel ( ),
																 AddressType.actuator,
																 true,
																 false,
																 true );
					var values = new ArrayList
					             {
					             	AddressLight
					             };
					utility.SetValues ( values );
					return utility.GetDescription ( );
				}

				return string.Empty;
			}

			/// <summary>
			/// Maps the stored photo count to its display text. "1" uses the first list format; any
			/// other value is passed to the shared format, as in "8" giving the text for 8. Any
			/// exception from the formatting gives an empty string.
			/// </summary>
			internal string FromXmlNFoto ( )
			{
				try
				{
					if ( NFoto == @"1" )
					{
						return Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index1Format ( 1 );
					}

					return Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index234Format ( NFoto );
				}

				catch
				{
					return string.Empty;
				}
			}

			/// <summary>
			/// Stores the value chosen in the grid list: index 0, 1, 2 and 3 store "1", "4", "8"
			/// and "16". Any other index leaves NFoto unchanged.
			/// </summary>
			internal void ToXmlNFoto ( int index )
			{
				switch ( index )
				{
					case 0:
						NFoto = @"1";
						break;

					case 1:
						NFoto = @"4";
						break;

					case 2:
						NFoto = @"8";
						break;

					case 3:
						NFoto = @"16";
						break;
				}

				return;
			}

			/// <summary>
			/// The message element holds the MessageForm.MessageFile name whenever Message is not
			/// empty, and is empty otherwise. The text of Message itself is never written.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<segreteria>" );
				xml.AppendLine ( @"<aux>" + Aux + @"</aux>" );
				xml.AppendLine ( @"<addr_spia>" + AddressLight + @"</addr_spia>" );
				xml.AppendLine ( @"<messaggio>" + ( Message == string.Empty ? string.Empty : MessageForm.MessageFile ) + @"</messaggio>" );
				xml.AppendLine ( @"<nfoto>" + NFoto + @"</nfoto>" );
				xml.AppendLine ( @"<invioemaileth>" + EmailSentEthernet + @"</invioemaileth>" );
				xml.AppendLine ( @"<invioemailmodem>" + EmailSentModem + @"</invioemailmodem>" );
				// Panels are renumbered from their list position, starting at 1. The addresses
				// written come from GetAddress, and the triple is written in the order address,
				// level, video.
				foreach ( EntrancePanel panel in _entrancePanels )
				{
					xml.AppendLine ( string.Format ( @"<addpe{0}>",
													 _entrancePanels.IndexOf ( panel ) + 1 ) + panel.GetAddress ( ) + string.Format ( @"</addpe{0}>",
																																 _entrancePanels.IndexOf (
																																 	panel ) + 1 ) );
					xml.AppendLine ( string.Format ( @"<livellope{0}>", _entrancePanels.IndexOf ( panel ) + 1 ) + panel.Level + string.Format ( @"</livellope{0}>", _entrancePanels.IndexOf ( panel ) + 1 ) );
					xml.AppendLine ( string.Format ( @"<videope{0}>",
													 _entrancePanels.IndexOf ( panel ) + 1 ) + panel.SurvCameraPresence + string.Format ( @"</videope{0}>",
																																		  _entrancePanels.IndexOf (
																																		  	panel ) + 1 ) );
				}

				xml.Append ( @"</segreteria>" );
				return xml.ToString ( );
			}

			#endregion

			#region Properties

			/// <summary>
			/// The same list the node writes, so callers that edit it change the output directly.
			/// </summary>
			public List<EntrancePanel> EntrancePanels
			{
				get
				{
					return _entrancePanels;
				}
			}

			public ServiceNode Service
			{
				get
				{
					return _service;
				}
			}

			#endregion
		}

		/// <summary>
		/// The portal section. Its mode is "1" exactly when the mhe element existed in the loaded
		/// file. The fields start empty, so a disabled portal has no null values.
		/// </summary>
		internal class MyHomePortalNode : INodeEntity
		{
			#region Fields

			internal string PortalEnablingMode = string.Empty;
			internal string Contract = string.Empty;
			internal string MHWEBAddress = string.Empty;
			internal string MHWEBEmail = string.Empty;
			internal string SMTPServerAddress = string.Empty;
			private readonly List<Auxiliary> _auxiliaries = new List<Auxiliary>();

			#endregion

			#region Constructors

			/// <summary>
			/// A missing mhe element turns the portal off and returns before any child is read.
			/// </summary>
			internal MyHomePortalNode ( XmlNode node )
			{
				try
				{
					if ( node == null )
					{
						PortalEnablingMode = @"0";
						return;
					}
					PortalEnablingMode = @"1";
					MHWEBAddress = node.SelectSingleNode ( @"addr" ).InnerText;
					Contract = node.SelectSingleNode ( @"id_code" ).InnerText;
					SMTPServerAddress = node.SelectSingleNode ( @"email/smtp" ).InnerText;
					MHWEBEmail = node.SelectSingleNode ( @"email/email_dest" ).InnerText;
					// The auxiliary list is a comma-separated string. For example "3,1" creates
					// auxiliaries 3 and 1 in that order. An empty string creates none, and a
					// non-numeric entry throws, which ends as an internalError.
					if ( node.SelectSingleNode ( @"ev_spont/aux" ).InnerText != string.Empty )
					{
						string [ ] nums = node.SelectSingleNode ( @"ev_spont/aux" ).InnerText.Split ( ',' );
						foreach ( string num in nums )
						{
							var auxiliary = new Auxiliary ( int.Parse ( num ) );
							_auxiliaries.Add ( auxiliary );
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Adds an auxiliary with the lowest free number from GetAuxiliaryFreeNumber.
			/// </summary>
			internal void AddAuxiliary ( )
			{
				_auxiliaries.Add ( new Auxiliary ( GetAuxiliaryFreeNumber ( ) ) );
				return;
			}

			/// <summary>
			/// Returns the lowest number from 1 to 9 that no auxiliary uses, or -1 when all nine
			/// are taken.
			/// </summary>
			private int GetAuxiliaryFreeNumber ( )
			{
				for ( int i = 1; i <= 9; i++ )
				{
					int numToCheck = i;
					if ( !_auxiliaries.Exists ( ax => int.Parse ( ax.Number ) == numToCheck ) )
					{
						return i;
					}
				}

				return -1;
			}

			/// <summary>
			/// Compares the Number strings as text. For the numbers 1 to 9 that AddAuxiliary hands
			/// out, this gives numeric order.
			/// </summary>
			private static int CompareNum ( Auxiliary x, Auxiliary y )
			{
				return x.Number.CompareTo ( y.Number );
			}

			/// <summary>
			/// Writes nothing when the portal is off, so SetupNode omits mhe. Otherwise the
			/// address, contract and mail values come from the fields, and the remaining elements
			/// are constant text. The sender address is built from the contract code.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );

				if ( PortalEnablingMode == @"0" )
				{
					return xml.ToString ( );
				}

				xml.AppendLine ( @"<mhe>" );
				xml.AppendLine ( @"<type_ip_xdsl>1</type_ip_xdsl>" );
				xml.AppendLine ( @"<addr>" + MHWEBAddress + @"</addr>" );
				xml.AppendLine ( @"<tempoping>1200</tempoping>" );
				xml.AppendLine ( @"<portaping>25000</portaping>" );
				xml.AppendLine ( @"<id_code>" + Contract + @"</id_code>" );
				xml.AppendLine ( @"<email>" );
				xml.AppendLine ( @"<smtp>" + SMTPServerAddress + @"</smtp>" );
				xml.AppendLine ( @"<email_mitt>" + string.Format ( @"id_{0}@portal.example", Contract ) + @"</email_mitt>" );
				xml.AppendLine ( @"<email_dest>" + MHWEBEmail + @"</email_dest>" );
				xml.AppendLine ( @"</email>" );
				xml.AppendLine ( @"<ev_spont>" );
				// Sorts a copy, so the list order callers see stays as it is while the output is
				// ordered.
				List<Auxiliary> sortedAuxiliaries = new List<Auxiliary> ( );
				foreach ( Auxiliary item in _auxiliaries )
				{
					sortedAuxiliaries.Add ( item );
				}
				sortedAuxiliaries.Sort ( CompareNum );
				// Builds ",1,3" for auxiliaries 1 and 3; the Substring below drops the leading
				// comma to give "1,3". With no auxiliaries the string stays empty and aux is
				// written empty.
				string numList = string.Empty;
				foreach ( Auxiliary ax in sortedAuxiliaries )
				{
					numList = numList + @"," + ax.Number;
				}

				if ( numList != string.Empty )
				{
					numList = numList.Substring ( 1 );
				}

				xml.AppendLine ( @"<aux>" + numList + @"</aux>" );
				xml.AppendLine ( @"</ev_spont>" );
				xml.Append ( @"</mhe>" );
				return xml.ToString ( );
			}

			#endregion

			#region Properties

			public List<Auxiliary> Auxiliaries
			{
				get
				{
					return _auxiliaries;
				}
			}

			#endregion

			#region Nested Types

			/// <summary>
			/// One auxiliary number of the portal, kept as text.
			/// </summary>
			internal class Auxiliary
			{
				#region Fields

				private string _number = @"1";

				#endregion

				#region Constructors

				/// <summary>
				/// Overwrites the "1" default with the given number, so -1 from a full list becomes
				/// "-1".
				/// </summary>
				internal Auxiliary ( int number )
				{
					_number = number.ToString ( );
				}

				#endregion

				#region Properties

				public string Number
				{
					get
					{
						return _number;
					}
					set
					{
						_number = value;
					}
				}

				#endregion
			}

			#endregion
		}

		/// <summary>
		/// The key-objects section. Only the sysaddress of the ko entry whose id is 150 is kept.
		/// </summary>
		internal class KeyObjectsNode : INodeEntity
		{
			#region Fields

			internal string GatewayIdentifier;

			#endregion

			#region Constructors

			internal KeyObjectsNode ( XmlNode node )
			{
				// Scans the children whose names start with "ko" and stops at the first one with
				// id 150. When none matches, GatewayIdentifier stays null. This constructor has no
				// try/catch, so a ko entry without an id element throws a NullReferenceException
				// straight to the caller.
				foreach ( XmlNode child in node.ChildNodes )
				{
					if ( child.Name.StartsWith ( @"ko" ) )
					{
						if ( child.SelectSingleNode ( @"id" ).InnerText == @"150" )
						{
							GatewayIdentifier = child.SelectSingleNode ( @"sysaddress" ).InnerText;
							break;
						}
					}
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Always writes the same two entries, ids 56 and 150, with num 2, whatever entries the
			/// file had. Only the sysaddress of the second entry varies, and a null identifier
			/// writes an empty element.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<keyobjects>" );
				xml.AppendLine ( @"<num>2</num>" );
				xml.AppendLine ( @"<ko1>" );
				xml.AppendLine ( @"<id>56</id>" );
				xml.AppendLine ( @"</ko1>" );

				xml.AppendLine ( @"<ko2>" );
				xml.AppendLine ( @"<id>150</id>" );
				xml.AppendLine ( @"<sysaddress>" + GatewayIdentifier + @"</sysaddress>" );
				xml.AppendLine ( @"</ko2>" );
				xml.Append ( @"</keyobjects>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The LAN settings. Each value is wrapped in the IPAddress helper, which formats it on
		/// output.
		/// </summary>
		internal class LanNode : INodeEntity
		{
			#region Fields

			internal IPAddress IpAddress;
			internal IPAddress SubNetmask;
			internal IPAddress IpRouter;
			internal IPAddress PrimaryDNS;
			internal IPAddress SecondaryDNS;

			#endregion

			#region Constructors

			internal LanNode ( XmlNode node )
			{
				try
				{
					// The boolean passed to IPAddress is false for address, netmask and router and
					// true for both DNS entries.
					IpAddress = new IPAddress ( node.SelectSingleNode ( @"addressip" ).InnerText, false );
					SubNetmask = new IPAddress ( node.SelectSingleNode ( @"netmask" ).InnerText, false );
					IpRouter = new IPAddress ( node.SelectSingleNode ( @"router" ).InnerText, false );
					PrimaryDNS = new IPAddress ( node.SelectSingleNode ( @"dnspri" ).InnerText, true );
					SecondaryDNS = new IPAddress ( node.SelectSingleNode ( @"dnssec" ).InnerText, true );
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<lan>" );
				xml.AppendLine ( @"<addressip>" + IpAddress.GetFormattedValue ( ) + @"</addressip>" );
				xml.AppendLine ( @"<netmask>" + SubNetmask.GetFormattedValue ( ) + @"</netmask>" );
				xml.AppendLine ( @"<router>" + IpRouter.GetFormattedValue ( ) + @"</router>" );
				xml.AppendLine ( @"<dnspri>" + PrimaryDNS.GetFormattedValue ( ) + @"</dnspri>" );
				xml.AppendLine ( @"<dnssec>" + SecondaryDNS.GetFormattedValue ( ) + @"</dnssec>" );
				xml.Append ( @"</lan>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// E-mail notification settings. Its constructor has side effects on the vault folder and
		/// no try/catch, so its failures reach the caller as they are.
		/// </summary>
		internal class EmailNode : INodeEntity
		{
			#region Fields

			internal string Enabling;
			internal string AdressersEmail = string.Empty;
			internal EmailNotification Notification = new EmailNotification ( );

			#endregion

			#region Constructors

			/// <summary>
			/// When enabled, it reads the optional recipient and, if the EmailManager supplies a
			/// notification entity, takes it and transfers its trust file into the vault. When not
			/// enabled, it calls TransferFileToVault with an empty path. The Notification default
			/// is kept when the manager returns null.
			/// </summary>
			internal EmailNode ( XmlNode node )
			{
				Enabling = node.SelectSingleNode ( @"abilitato" ).InnerText;
				if ( Enabling == @"1" )
				{
					if ( node.SelectSingleNode ( @"email_dest" ) != null )
					{
						AdressersEmail = node.SelectSingleNode ( @"email_dest" ).InnerText;
					}

					var emailNotification = AppHelper.EmailManager.GetEmailNotificationEntity ( );

					if ( emailNotification != null )
					{
						Notification = emailNotification;
						AppHelper.EmailManager.TransferFileToVault ( System.IO.Path.Combine ( AppFolderManager.GetFolder ( FolderTypes.Vault ), Notification.TlsTrustFile ) ); // Copio nella vault il file .cer
					}
				}
				else
				{
					AppHelper.EmailManager.TransferFileToVault ( string.Empty ); // Non è stato abilitato quindi rimuovo dalla vault il file .cer
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Maps the notification's authentication type to its grid label. The five known types
			/// use the list entries M1 and 0 to 3; any other value gives an empty string.
			/// </summary>
			internal string FromXmlAuthenticationType ( )
			{
				switch ( Notification.AuthenticationType )
				{
					case EmailNotification.AuthenticationTypes.NoAuthentication:
						return Lang.prpGrid_emailNotification_authenticationType_list_indexM1;

					case EmailNotification.AuthenticationTypes.StartTls_Plain:
						return Lang.prpGrid_emailNotification_authenticationType_list_index0;

					case EmailNotification.AuthenticationTypes.Plain_Plain:
						return Lang.prpGrid_emailNotification_authenticationType_list_index1;

					case EmailNotification.AuthenticationTypes.StartTls_Login:
						return Lang.prpGrid_emailNotification_authenticationType_list_index2;

					case EmailNotification.AuthenticationTypes.Plain_Login:
						return Lang.prpGrid_emailNotification_authenticationType_list_index3;
				}

				return string.Empty;
			}

			/// <summary>
			/// Reverse of FromXmlAuthenticationType for grid indices 0 to 4, in the same order the
			/// labels are listed. Other indices leave the type unchanged.
			/// </summary>
			internal void ToXmlAuthenticationType ( int index )
			{
				switch ( index )
				{
					case 0:
						Notification.AuthenticationType = EmailNotification.AuthenticationTypes.NoAuthentication;
						break;

					case 1:
						Notification.AuthenticationType = EmailNotification.AuthenticationTypes.StartTls_Plain;
						break;

					case 2:
						Notification.AuthenticationType = EmailNotification.AuthenticationTypes.Plain_Plain;
						break;

					case 3:
						Notification.AuthenticationType = EmailNotification.AuthenticationTypes.StartTls_Login;
						break;

					case 4:
						Notification.AuthenticationType = EmailNotification.AuthenticationTypes.Plain_Login;
						break;
				}

				return;
			}

			/// <summary>
			/// Recipient and sender are written only while enabled is "1". The sender comes from
			/// the notification entity, not from the file.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<email>" );
				xml.AppendLine ( @"<abilitato>" + Enabling + @"</abilitato>" );
				if ( Enabling == @"1" )
				{
					xml.AppendLine ( @"<email_dest>" + AdressersEmail + @"</email_dest>" );
					xml.AppendLine ( @"<email_mitt>" + Notification.SendersEmail + @"</email_mitt>" );
				}

				xml.Append ( @"</email>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The secure-camera settings. The password is read only when enabling is "1".
		/// </summary>
		internal class SafeCamerasNode : INodeEntity
		{
			#region Fields

			internal string Enabling;
			internal string Password = string.Empty;

			#endregion

			#region Constructors

			internal SafeCamerasNode ( XmlNode node )
			{
				Enabling = node.SelectSingleNode ( @"enabled" ).InnerText;
				if ( Enabling == @"1" )
				{
					Password = node.SelectSingleNode ( @"password" ).InnerText;
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// The password element is always written, empty when disabled, so the structure stays
			/// the same either way.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<secure_cam>" );
				xml.AppendLine ( @"<enabled>" + Enabling + @"</enabled>" );
				if ( Enabling == @"1" )
				{
					xml.AppendLine ( @"<password>" + Password + @"</password>" );
				}

				else
				{
					xml.AppendLine ( @"<password></password>" );
				}

				xml.Append ( @"</secure_cam>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The clock settings. TimeZone is a three-character code: one sign digit, where 1 means
		/// negative, followed by two hour digits. Master holds either "0" or a frequency value.
		/// </summary>
		internal class ClockNode : INodeEntity
		{
			#region Fields

			internal string TimeZone;
			internal string Master;

			#endregion

			#region Constructors

			internal ClockNode ( XmlNode node )
			{
				try
				{
					// The "//" paths search the whole owning document and return the first fuso
					// and master found anywhere, not only those under this node.
					TimeZone = node.SelectSingleNode ( @"//fuso" ).InnerText;
					Master = node.SelectSingleNode ( @"//master" ).InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Turns the code into display text. For example "105" reads sign 1 and number 5, and 5
			/// - 10 gives "-5"; "003" gives "+3". A code that is too short or not numeric gives an
			/// empty string.
			/// </summary>
			internal string FromXmlTimeZone ( )
			{
				try
				{
					int sign = int.Parse ( TimeZone.Substring ( 0, 1 ) );
					int number = int.Parse ( TimeZone.Substring ( 1, 2 ) );
					string timeZone;
					if ( sign == 1 )
					{
						number = number - ( 2 * number );
						timeZone = number.ToString ( );
					}
					else
					{
						timeZone = string.Format ( @"+{0}", number );
					}

					return Lang.prpGrid_clock_timeZone_listFormat ( timeZone );
				}

				catch
				{
					return string.Empty;
				}
			}

			/// <summary>
			/// Grid index 12 is UTC+0, so value = index - 12. For example index 7 gives -5, stored
			/// as "1" + "05" = "105"; index 15 gives 3, stored as "003"; index 12 gives "000",
			/// which FromXmlTimeZone shows as "+0".
			/// </summary>
			internal void ToXmlTimeZone ( int index )
			{
				int value = index - 12;
				if ( value < 0 )
				{
					TimeZone = ( @"1" + ( -value < 10 ? @"0" + ( -value ) : ( -value ).ToString ( ) ) );
				}
				else
				{
					TimeZone = ( @"0" + ( value < 10 ? @"0" + value : value.ToString ( ) ) );
				}

				return;
			}

			/// <summary>
			/// Master "0" selects the second mode label. Any other value, which is a frequency,
			/// selects the first.
			/// </summary>
			internal string FromXmlClockMode ( )
			{
				if ( Master == @"0" )
				{
					return Lang.prpGrid_clock_mode_list_index1;
				}

				return Lang.prpGrid_clock_mode_list_index0;
			}

			/// <summary>
			/// Choosing mode 0 stores "600", the first frequency in the list, so the frequency list
			/// starts with a valid selection. Any other mode stores "0".
			/// </summary>
			internal void ToXmlClockMode ( int index )
			{
				Master = ( index == 0 ? @"600" : @"0" );
			}

			/// <summary>
			/// Maps the stored frequencies 600, 1800, 3600, 21600 and 86400 to list entries 0 to 4.
			/// "0" and unknown values give an empty string.
			/// </summary>
			internal string FromXmlFrequence ( )
			{
				switch ( Master )
				{
					case @"0":
						return string.Empty;

					case @"600":
						return Lang.prpGrid_clock_frequence_list_index0;

					case @"1800":
						return Lang.prpGrid_clock_frequence_list_index1;

					case @"3600":
						return Lang.prpGrid_clock_frequence_list_index2;

					case @"21600":
						return Lang.prpGrid_clock_frequence_list_index3;

					case @"86400":
						return Lang.prpGrid_clock_frequence_list_index4;
				}

				return string.Empty;
			}

			/// <summary>
			/// Reverse of FromXmlFrequence for indices 0 to 4. Other indices leave Master
			/// unchanged.
			/// </summary>
			internal void ToXmlFrequence ( int index )
			{
				switch ( index )
				{
					case 0:
						Master = @"600";
						break;

					case 1:
						Master = @"1800";
						break;

					case 2:
						Master = @"3600";
						break;

					case 3:
						Master = @"21600";
						break;

					case 4:
						Master = @"86400";
						break;
				}

				return;
			}

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<clock>" );
				xml.AppendLine ( @"<fuso>" + TimeZone + @"</fuso>" );
				xml.AppendLine ( @"<master>" + Master + @"</master>" );
				xml.Append ( @"</clock>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The device language. It is stored as a code, with '_' as the separator in the two
		/// Chinese codes.
		/// </summary>
		internal class LanguageNode : INodeEntity
		{
			#region Fields

			internal string LangCode;

			#endregion

			#region Constructors

			internal LanguageNode ( XmlNode node )
			{
				try
				{
					LangCode = node.InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Maps each of the 17 supported codes to its grid label. An unknown code gives an
			/// empty string, so the grid shows nothing selected.
			/// </summary>
			internal string FromXmlLanguage ( )
			{
				switch ( LangCode )
				{
					case @"it":
						return Lang.prpGrid_language_list_italian;

					case @"fr":
						return Lang.prpGrid_language_list_french;

					case @"en":
						return Lang.prpGrid_language_list_english;

					case @"de":
						return Lang.prpGrid_language_list_german;

					case @"es":
						return Lang.prpGrid_language_list_spanish;

					case @"nl":
						return Lang.prpGrid_language_list_flemish;

					case @"pt":
						return Lang.prpGrid_language_list_portuguese;

					case @"ar":
						return Lang.prpGrid_language_list_arabic;

					case @"zh_TW":
						return Lang.prpGrid_language_list_traditionalChinese;

					case @"zh_CN":
						return Lang.prpGrid_language_list_simplifiedChinese;

					case @"sl":
						return Lang.prpGrid_language_list_slovenian;

					case @"hu":
						return Lang.prpGrid_language_list_hungarian;

					case @"hr":
						return Lang.prpGrid_language_list_croatian;

					case @"ru":
						return Lang.prpGrid_language_list_russian;

					case @"tr":
						return Lang.prpGrid_language_list_turkish;

					case @"el":
						return Lang.prpGrid_language_list_greek;

					case @"pl":
						return Lang.prpGrid_language_list_polish;
				}

				return string.Empty;
			}

			/// <summary>
			/// Reverse of FromXmlLanguage: grid index 0 to 16 picks the code in the same order as
			/// the cases above. Other indices leave LangCode unchanged.
			/// </summary>
			internal void ToXmlLanguage ( int index )
			{
				switch ( index )
				{
					case 0:
						LangCode = @"it";
						break;

					case 1:
						LangCode = @"fr";
						break;

					case 2:
						LangCode = @"en";
						break;

					case 3:
						LangCode = @"de";
						break;

					case 4:
						LangCode = @"es";
						break;

					case 5:
						LangCode = @"nl";
						break;

					case 6:
						LangCode = @"pt";
						break;

					case 7:
						LangCode = @"ar";
						break;

					case 8:
						LangCode = @"zh_TW";
						break;

					case 9:
						LangCode = @"zh_CN";
						break;

					case 10:
						LangCode = @"sl";
						break;

					case 11:
						LangCode = @"hu";
						break;

					case 12:
						LangCode = @"hr";
						break;

					case 13:
						LangCode = @"ru";
						break;

					case 14:
						LangCode = @"tr";
						break;

					case 15:
						LangCode = @"el";
						break;

					case 16:
						LangCode = @"pl";
						break;
				}

				return;
			}

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.Append ( @"<language>" + LangCode + @"</language>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The open password, stored and written back as the element's text.
		/// </summary>
		internal class PasswordOpenNode : INodeEntity
		{
			#region Fields

			internal string Open;

			#endregion

			#region Constructors

			internal PasswordOpenNode ( XmlNode node )
			{
				try
				{
					Open = node.InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}


			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.Append ( @"<pwd_open>" + Open + @"</pwd_open>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The PI address inside coordinate_scs, stored and written back as text.
		/// </summary>
		internal class PiAddressNode : INodeEntity
		{
			#region Fields

			internal string Address;

			#endregion

			#region Constructors

			internal PiAddressNode ( XmlNode node )
			{
				try
				{
					Address = node.InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.Append ( @"<indirizzo_pi>" + Address + @"</indirizzo_pi>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// A list of allowed IP ranges, written back as ten numbered slots.
		/// </summary>
		internal class IpEnablingNode : INodeEntity
		{
			#region Constructors

			internal IpEnablingNode ( XmlNode node )
			{
				try
				{
					// Empty children are skipped when loading, so the list holds only the ranges
					// actually set, packed from the start.
					IPList = new List<string>();
					foreach ( XmlNode child in node.ChildNodes )
					{
						if ( !string.IsNullOrEmpty ( child.InnerText ) )
						{
							IPList.Add ( child.InnerText );
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Appends the default range string, which the user can then edit through the indexer.
			/// </summary>
			internal void Add ( )
			{
				IPList.Add ( _defaultIPRange );
				return;
			}

			internal void RemoveAt ( int index )
			{
				IPList.RemoveAt ( index );
				return;
			}

			internal void Clear ( )
			{
				IPList.Clear ( );
				return;
			}

			/// <summary>
			/// Writes the ranges as range_1, range_2 and so on, then pads with empty elements up to
			/// range_10. For example, three ranges give range_1 to range_3 filled and range_4 to
			/// range_10 empty. With more than ten ranges all of them are written and nothing is
			/// padded.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<abilita_ip>" );
				int index = 1;
				foreach ( String ipRange in IPList )
				{
					xml.AppendLine ( string.Format ( @"<range_{0}>", index ) + ipRange + string.Format ( @"</range_{0}>", index ) );
					++index;
				}

				for ( int i = index; i <= 10; i++ )
				{
					xml.AppendLine ( string.Format ( @"<range_{0}></range_{0}>", i ) );
				}

				xml.Append ( @"</abilita_ip>" );
				return xml.ToString ( );
			}

			#endregion

			#region Properties

			/// <summary>
			/// Created in the constructor. The private setter keeps callers from replacing the
			/// list, though they can still change its items.
			/// </summary>
			internal List<string> IPList
			{
				get;private set;
			}

			#endregion

			#region Constants

			private const String _defaultIPRange = @"1-255.0-255.0-255.1-254";

			#endregion

			#region Properties

			internal int Count
			{
				get
				{
					return IPList.Count;
				}
			}

			internal string this [ int index ]
			{
				get
				{
					return IPList [ index ];
				}
				set
				{
					IPList [ index ] = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// The remote-access settings: an auxiliary channel and an actuator address, both kept as
		/// text.
		/// </summary>
		internal class RemoteAccessNode : INodeEntity
		{
			#region Fields

			internal string RemoteAccessChannel;
			internal string RemoteAccessActuator;

			#endregion

			#region Constructors

			internal RemoteAccessNode ( XmlNode node )
			{
				try
				{
					RemoteAccessChannel = node.SelectSingleNode ( @"aux" ).InnerText;
					RemoteAccessActuator = node.SelectSingleNode ( @"addr_spia" ).InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			internal string FromXmlAccessChannel ( )
			{
				// Channel "0" names no auxiliary (the list offers 1 to 9): it shows as no channel.
				if ( string.IsNullOrEmpty ( RemoteAccessChannel ) || RemoteAccessChannel == @"0" )
				{
					return string.Empty;
				}

				return Lang.prpGrid_remoteAccess_act_value_listFormat ( RemoteAccessChannel );
			}

			/// <summary>
			/// Describes the actuator address through AutomationAddressUtility, with the same
			/// settings AnswerServiceNode uses for its light address. An empty address gives an
			/// empty string.
			/// </summary>
			internal string FromXmlAccessActuator ( )
			{
				if ( !string.IsNullOrEmpty ( RemoteAccessActuator ) )
				{
					var utility = new AutomationAddressUtility ( GenericUtilities.AppLanguage,
																 Lang.ResXResourceManager.TextID,
																 LogManager.GetLogLevel ( ),
																 AddressType.actuator,
																 true,
																 false,
																 true );
					var values = new ArrayList
					             {
					             	RemoteAccessActuator
					             };
					utility.SetValues ( values );
					return utility.GetDescription ( );
				}

				return string.Empty;
			}

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<remoteaccess>" );
				xml.AppendLine ( @"<aux>" + RemoteAccessChannel + @"</aux>" );
				xml.AppendLine ( @"<addr_spia>" + RemoteAccessActuator + @"</addr_spia>" );
				xml.Append ( @"</remoteaccess>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The list of blocked open commands, kept as text in file order.
		/// </summary>
		internal class OpenBlockNode : INodeEntity
		{
			#region Fields

			internal List<string> BlockedOpenList;

			#endregion

			#region Constructors

			internal OpenBlockNode ( XmlNode node )
			{
				try
				{
					BlockedOpenList = new List<string>();
					// Every child is kept, including empty ones, unlike IpEnablingNode, which
					// skips them.
					foreach ( XmlNode child in node.ChildNodes )
					{
						BlockedOpenList.Add ( child.InnerText );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Summary text for the grid: a count of configured commands, or the "no commands"
			/// label when the list is empty.
			/// </summary>
			internal string FromXmlOpenBlock ( )
			{
				if ( BlockedOpenList != null && BlockedOpenList.Count > 0 )

				{
					return Lang.genericText_configuredCommandsFormat ( BlockedOpenList.Count );
				}

				return Lang.genericText_noCommands;
			}

			internal void Add ( string open )
			{
				BlockedOpenList.Add ( open );
				return;
			}

			internal void Clear ( )
			{
				BlockedOpenList.Clear ( );
				return;
			}

			/// <summary>
			/// Renumbers the entries from 1 with at least two digits: the first is open01, the
			/// twelfth open12, the hundredth open100.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				int index = 1;
				xml.AppendLine ( @"<bloccoopen>" );
				foreach ( string open in BlockedOpenList )
				{
					xml.AppendLine ( string.Format ( @"<open{0}>", index.ToString ( ).PadLeft ( 2, '0' ) ) + open + string.Format ( @"</open{0}>", index.ToString ( ).PadLeft ( 2, '0' ) ) );
					index++;
				}

				xml.Append ( @"</bloccoopen>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Same data and output as OpenBlockNode. The separate type only records which variant the
		/// project uses.
		/// </summary>
		internal class OpenBlockOmzNode : OpenBlockNode
		{
			#region Constructors

			internal OpenBlockOmzNode ( XmlNode node ) : base ( node )
			{
			}

			#endregion
		}

		/// <summary>
		/// The web-page section. It holds the optional pages in output order, plus typed references
		/// to the home page and the Omz sections that the address checks query.
		/// </summary>
		internal class WebPagesNode : INodeEntity
		{
			#region Fields

			internal List<INodeEntity> NodeList = new List<INodeEntity>();
			private HomePageNode homePageNode;
			private ScenariosOmzNode scenarioNode;
			private LightsOmzNode lightsNode;
			private AutomationOmzNode automationNode;
			private TempControlOmzNode tempControl;

			#endregion

			#region Constructors

			/// <summary>
			/// For each pair of standard and Omz variants, the else-if creates at most one, and the
			/// standard one wins when both flags are set. The private fields are filled only for
			/// the home page and the Omz variants; they stay null otherwise.
			/// </summary>
			internal WebPagesNode ( XmlNode node )
			{
				try
				{
					if ( GenericUtilities.CheckIfEntityEnabled ( @"toSession" ) )
					{
						NodeList.Add ( new ToSessionNode ( node.SelectSingleNode ( @"to_sessione" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"users" ) || GenericUtilities.CheckIfEntityEnabled ( @"usersF453" ) )
					{
						NodeList.Add ( new UsersNode ( node.SelectSingleNode ( @"utenti" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"homePage" ) )
					{
						NodeList.Add ( homePageNode = new HomePageNode ( node.SelectSingleNode ( @"home" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"scenarios" ) )
					{
						NodeList.Add ( new ScenariosNode ( node.SelectSingleNode ( @"scenari" ) ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"scenariosOmz" ) )
					{
						NodeList.Add ( scenarioNode = new ScenariosOmzNode ( node.SelectSingleNode ( @"scenari" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"lights" ) )
					{
						NodeList.Add ( new LightsNode ( node.SelectSingleNode ( @"illuminazione" ) ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"lightsOmz" ) )
					{
						NodeList.Add ( lightsNode = new LightsOmzNode ( node.SelectSingleNode ( @"illuminazione" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"automation" ) )
					{
						NodeList.Add ( new AutomationNode ( node.SelectSingleNode ( @"automatismi" ) ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"automationOmz" ) )
					{
						NodeList.Add ( automationNode = new AutomationOmzNode ( node.SelectSingleNode ( @"automatismi" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"tempControl" ) )
					{
						// Unlike the others, this node receives the whole pagine_web element,
						// because TempControlNode reads several sibling elements (termo,
						// termo_CU4Z..., termo_uncontrolled_zone, termo_external_probes) from it.
						NodeList.Add ( new TempControlNode ( node ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"tempControlOmz" ) )
					{
						NodeList.Add ( tempControl = new TempControlOmzNode ( node.SelectSingleNode ( @"termo" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"alarms" ) || GenericUtilities.CheckIfEntityEnabled ( @"alarmsF453" ) )
					{
						NodeList.Add ( new AlarmsNode ( node.SelectSingleNode ( @"allarmi" ) ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"alarmsOmz" ) )
					{
						NodeList.Add ( new AlarmsOmzNode ( node.SelectSingleNode ( @"allarmi" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"cameras" ) )
					{
						NodeList.Add ( new CamerasNode ( node.SelectSingleNode ( @"videocontrollo" ) ) );
					}
					else if ( GenericUtilities.CheckIfEntityEnabled ( @"camerasOmz" ) )
					{
						NodeList.Add ( new CamerasOmzNode ( node.SelectSingleNode ( @"videocontrollo" ) ) );
					}
					if ( GenericUtilities.CheckIfEntityEnabled ( @"appliances" ) )
					{
						NodeList.Add ( new AppliancesNode ( node.SelectSingleNode ( @"elettrodomestici" ) ) );
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// forcedType is treated as a set of flags. For each enum value it includes, in the
			/// order Enum.GetValues returns them, this scans from 0 to 16777215 and returns the
			/// first number that CheckIfOmzAddressUsed reports free for that type. If no included
			/// type has a free number, it throws noMoreFreeAddress.
			/// </summary>
			internal string GetFirstFreeAddress ( OmzAddressTypes forcedType )
			{
				foreach ( var addressType in Enum.GetValues ( typeof ( OmzAddressTypes ) ) )
				{
					if ( ( forcedType & (OmzAddressTypes) addressType ) == (OmzAddressTypes) addressType )
					{
						for ( int i = 0; i <= 16777215; i++ )
						{
							if ( !CheckIfOmzAddressUsed ( i.ToString ( ), (OmzAddressTypes) addressType ) )
							{
								return i.ToString ( );
							}
						}
					}
				}

				throw new Exceptions.BTException ( (int) ErrorCodes.noMoreFreeAddress );
			}

			/// <summary>
			/// Reports whether a number is taken for the given type across the Omz sections.
			/// Home-page detectors are checked only for Detector, scenario numbers only for
			/// Thermostat, and lights, automation and temperature control for every type, each
			/// matched on its own OmzType. It calls into the stored references, so the home page
			/// and the Omz sections must have been created.
			/// </summary>
			internal bool CheckIfOmzAddressUsed ( string address, OmzAddressTypes type )
			{
				bool isHomePageUsed = false;
				if ( type == OmzAddressTypes.Detector )
				{
					isHomePageUsed = homePageNode.CheckIfOmzAddressUsed ( address );
				}

				bool isScenarioUsed = false;
				if ( type == OmzAddressTypes.Thermostat )
				{
					isScenarioUsed = scenarioNode.CheckIfOmzAddressUsed ( address );
				}

				bool isLightUsed = lightsNode.CheckIfOmzAddressUsed ( address, type );
				bool isAutomationUsed = automationNode.CheckIfOmzAddressUsed ( address, type );
				bool isTempControlUsed = tempControl.CheckIfOmzAddressUsed ( address, type );
				return isHomePageUsed || isScenarioUsed || isLightUsed || isAutomationUsed || isTempControlUsed;
			}

			/// <summary>
			/// Joins the non-empty fragments of the enabled pages inside pagine_web.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<pagine_web>" );
				foreach ( INodeEntity entity in NodeList )
				{
					var node = entity.Parse ( );
					if ( node.Length != 0 )
					{
						xml.AppendLine ( entity.Parse ( ) );
					}
				}

				xml.Append ( @"</pagine_web>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The web session timeout, stored as the raw value.
		/// </summary>
		internal class ToSessionNode : INodeEntity
		{
			#region Fields

			internal string SessionTimeout;

			#endregion

			#region Constructors

			internal ToSessionNode ( XmlNode node )
			{
				try
				{
					SessionTimeout = node.InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}


			#endregion

			#region Methods

			/// <summary>
			/// Maps the stored values 60, 120, 300 and 900 to the 1, 2, 5 and 15 minute labels.
			/// Anything else gives an empty string.
			/// </summary>
			internal string FromXmlSessionTimeout ( )
			{
				switch ( SessionTimeout )
				{
					case @"60":
						return Lang.genericText_minFormat ( 1 );

					case @"120":
						return Lang.genericText_minFormat ( 2 );

					case @"300":
						return Lang.genericText_minFormat ( 5 );

					case @"900":
						return Lang.genericText_minFormat ( 15 );
				}

				return string.Empty;
			}

			/// <summary>
			/// Reverse of FromXmlSessionTimeout for grid indices 0 to 3. Other indices leave the
			/// value unchanged.
			/// </summary>
			internal void ToXmlSessionTimeout ( int index )
			{
				switch ( index )
				{
					case 0:
						SessionTimeout = @"60";
						break;

					case 1:
						SessionTimeout = @"120";
						break;

					case 2:
						SessionTimeout = @"300";
						break;

					case 3:
						SessionTimeout = @"900";
						break;
				}

				return;
			}

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.Append ( @"<to_sessione>" + SessionTimeout + @"</to_sessione>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The user and administrator login pairs, read and written with fixed element names.
		/// </summary>
		internal class UsersNode : INodeEntity
		{
			#region Fields

			internal string UserLogin;
			internal string UserPassword;
			internal string AdministratorLogin;
			internal string AdministratorPassword;

			#endregion

			#region Constructors

			internal UsersNode ( XmlNode nodeUsers )
			{
				try
				{
					UserLogin = nodeUsers.SelectSingleNode ( @"user/login" ).InnerText;
					UserPassword = nodeUsers.SelectSingleNode ( @"user/password" ).InnerText;
					AdministratorLogin = nodeUsers.SelectSingleNode ( @"admin/login" ).InnerText;
					AdministratorPassword = nodeUsers.SelectSingleNode ( @"admin/password" ).InnerText;
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<utenti>" );
				xml.AppendLine ( @"<user>" );
				xml.AppendLine ( @"<login>" + UserLogin + @"</login>" );
				xml.AppendLine ( @"<password>" + UserPassword + @"</password>" );
				xml.AppendLine ( @"</user>" );
				xml.AppendLine ( @"<admin>" );
				xml.AppendLine ( @"<login>" + AdministratorLogin + @"</login>" );
				xml.AppendLine ( @"<password>" + AdministratorPassword + @"</password>" );
				xml.AppendLine ( @"</admin>" );
				xml.Append ( @"</utenti>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// The home page's wind and lux-level detectors.
		/// </summary>
		internal class HomePageNode : INodeEntity
		{
			#region Fields

			private readonly List<Detector> _detectors = new List<Detector>();

			#endregion

			#region Constructors

			internal HomePageNode ( XmlNode node )
			{
				try
				{
					// Children are recognized by name containing "wind" or "lux_level". Their
					// stored ids are kept only to sort by; Parse renumbers them.
					foreach ( XmlNode child in node.ChildNodes )
					{
						if ( child.Name.Contains ( @"wind" ) )
						{
							var windDetector = new WindDetector ( child.SelectSingleNode ( @"desc" ).InnerText, child.SelectSingleNode ( @"address" ).InnerText );
							windDetector.Id = child.SelectSingleNode ( @"id" ).InnerText;
							_detectors.Add ( windDetector );
						}
						if ( child.Name.Contains ( @"lux_level" ) )
						{
							var luxLevelDetector = new LuxLevelDetector ( child.SelectSingleNode ( @"desc" ).InnerText, child.SelectSingleNode ( @"address" ).InnerText );
							luxLevelDetector.Id = child.SelectSingleNode ( @"id" ).InnerText;
							_detectors.Add ( luxLevelDetector );
						}
					}
					// Sorting with CompareDetector groups all wind detectors before all lux-level
					// ones, as Parse writes them.
					_detectors.Sort ( CompareDetector );
				}

				catch ( Exception )
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Names the new detector from the count of wind detectors plus one, and takes its
			/// address from the project's first free Detector address. It goes through the shared
			/// project, so WebPages and its Omz sections must exist.
			/// </summary>
			internal void AddWindDetector ( )
			{
				_detectors.Add ( new WindDetector ( Lang.description_detectorFormat ( _detectors.FindAll ( al => al is WindDetector ).Count + 1 ),
													AppHelper.GetProject ( ).WebPages.GetFirstFreeAddress ( OmzAddressTypes.Detector ) ) );
				return;
			}

			/// <summary>
			/// Same as AddWindDetector, counting lux-level detectors for the name.
			/// </summary>
			internal void AddLuxLevelDetector ( )
			{
				_detectors.Add ( new LuxLevelDetector ( Lang.description_detectorFormat ( _detectors.FindAll ( al => al is LuxLevelDetector ).Count + 1 ),
														AppHelper.GetProject ( ).WebPages.GetFirstFreeAddress ( OmzAddressTypes.Detector ) ) );
				return;
			}

			/// <summary>
			/// Compares addresses with surrounding spaces removed on both sides.
			/// </summary>
			internal bool CheckIfOmzAddressUsed ( string address )
			{
				return _detectors.Exists ( d => d.Address.Trim ( ) == address.Trim ( ) );
			}

			/// <summary>
			/// Ids are written as running counters per kind, in list order. For example, two wind
			/// detectors and one lux detector get wind ids 1 and 2 and lux id 1, whatever ids were
			/// loaded.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<home>" );
				int windIndex = 0, LuxLevelIndex = 0;

				foreach ( Detector entity in Detectors )
				{
					if ( entity is WindDetector )
					{
						xml.AppendLine ( string.Format ( @"<wind>" ) );
						xml.AppendLine ( @"<desc>" + entity.Description + @"</desc>" );

						xml.AppendLine ( @"<id>" + ( ++windIndex ) + @"</id>" );

						xml.AppendLine ( @"<address>" + entity.Address + @"</address>" );

						xml.AppendLine ( string.Format ( @"</wind>" ) );
					}
					if ( entity is LuxLevelDetector )
					{
						xml.AppendLine ( string.Format ( @"<lux_level>" ) );
						xml.AppendLine ( @"<desc>" + entity.Description + @"</desc>" );

						xml.AppendLine ( @"<id>" + ( ++LuxLevelIndex ) + @"</id>" );

						xml.AppendLine ( @"<address>" + entity.Address + @"</address>" );

						xml.AppendLine ( string.Format ( @"</lux_level>" ) );
					}
				}

				xml.Append ( @"</home>" );
				return xml.ToString ( );
			}

			#endregion

			#region Properties

			internal List<Detector> Detectors
			{
				get
				{
					return _detectors;
				}
			}

			#endregion
		}

		/// <summary>
		/// Standard scenario pages. Each page holds StandardScenario and PPTScenario buttons.
		/// </summary>
		internal class ScenariosNode : INodeEntity
		{
			#region Fields

			internal List<ScenariosInnerWebPage> Pages = new List<ScenariosInnerWebPage>();

			#endregion

			/// <summary>
			/// Lets ScenariosOmzNode build its pages with its own parser instead of the one below.
			/// </summary>
			protected ScenariosNode ( )
			{
			}

			#region Constructors

			/// <summary>
			/// Each child of scenari is a page, with an optional desc. A tasto with open becomes a
			/// StandardScenario; any other tasto becomes a PPTScenario read from where.
			/// </summary>
			internal ScenariosNode ( XmlNode node )
			{
				try
				{
					// Le pagine
					foreach ( XmlNode child in node.ChildNodes )
					{
						var page = new ScenariosInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
						Pages.Add ( page );
						foreach ( XmlNode grandson in child.ChildNodes )
						{
							// I comandi all'interno delle pagine
							if ( grandson.Name.Contains ( @"tasto" ) )
							{
								if ( grandson.SelectSingleNode ( @"open" ) != null )
								{
									var standard = new StandardScenario ( grandson.SelectSingleNode ( @"descrizione" ).InnerText )
									               {
									               	UnitAddress = grandson.SelectSingleNode ( @"open" ).InnerText
									               };
									page.AddScenario ( standard );
								}
								else
								{
									var ppt = new PPTScenario ( grandson.SelectSingleNode ( @"descrizione" ).InnerText ) {Number = grandson.SelectSingleNode ( @"where" ).InnerText};
									page.AddScenario ( ppt );
								}
							}
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// A standard scenario is described from its open address through OpenFrameUtility,
			/// using the scenario description template. Any other scenario is treated as PPT and
			/// shown by number padded to two digits, so "7" shows as "07".
			/// </summary>
			internal string GetDescriptionFromAddress ( Scenario scenario )
			{
				if ( scenario is StandardScenario )
				{
					var utility = new OpenFrameUtility ( GenericUtilities.AppLanguage, false, 0, false, true, true );
					var list = new ArrayList
					           {
					           	( (StandardScenario) scenario ).UnitAddress
					           };
					utility.SetValues ( list );
					utility.SetDescriptionTemplate ( Lang.genericText_openFrameScenarioDesc );
					return utility.GetDescription ( );
				}

				return Lang.genericText_numberWithFormat ( ( (PPTScenario) scenario ).Number.PadLeft ( 2, '0' ) );
			}

			/// <summary>
			/// The lowest scenario number from 1 to 255, the range of the grid's dialog, that no
			/// PPT scenario of any page has, with two digits at least as the grid stores it.
			/// </summary>
			internal string GetFreeNumber ( )
			{
				for ( int i = 1; i <= 255; i++ )
				{
					string number = i.ToString ( ).PadLeft ( 2, '0' );
					if ( !Pages.Exists ( p => p.Items.Exists ( s => s is PPTScenario && ( (PPTScenario) s ).Number.Trim ( ).PadLeft ( 2, '0' ) == number ) ) )
					{
						return number;
					}
				}

				throw new Exceptions.BTException ( (int) ErrorCodes.noMoreFreeAddress );
			}

			/// <summary>
			/// Appends an empty page with the given description at the end.
			/// </summary>
			internal void AddPage ( string description )
			{
				Pages.Add ( new ScenariosInnerWebPage ( description ) );
				return;
			}

			internal void RemovePage ( int index )
			{
				Pages.RemoveAt ( index );
				return;
			}

			/// <summary>
			/// Moves a page by marking its old slot null, inserting the page at the target and then
			/// removing the null. For example, with pages A, B, C, D, moving from 0 to 2 inserts at
			/// 3 to give null, B, C, A, D, and removing the null leaves B, C, A, D. Moving from 3
			/// to 1 gives A, D, B, C. Inserting at newIndex + 1 when moving forward makes up for
			/// the slot that drops out below the target.
			/// </summary>
			internal void MovePage ( int newIndex, int oldIndex )
			{
				ScenariosInnerWebPage page = Pages [ oldIndex ];
				Pages [ oldIndex ] = null;
				if ( oldIndex < newIndex )
				{
					Pages.Insert ( newIndex + 1, page );
				}
				else if ( oldIndex > newIndex )
				{
					Pages.Insert ( newIndex, page );
				}

				Pages.Remove ( null );
				return;
			}

			/// <summary>
			/// Pages and buttons are renumbered from their list positions. The page desc is written
			/// only when it is not empty. A StandardScenario writes open and any other scenario
			/// writes where.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<scenari>" );
				foreach ( ScenariosInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( Scenario scenario in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<tasto{0}>", page.Items.IndexOf ( scenario ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + scenario.Description + @"</descrizione>" );
						if ( scenario is StandardScenario )
						{
							xml.AppendLine ( @"<open>" + ( (StandardScenario) scenario ).UnitAddress + @"</open>" );
						}
						else
						{
							xml.AppendLine ( @"<where>" + ( (PPTScenario) scenario ).Number + @"</where>" );
						}

						xml.AppendLine ( string.Format ( @"</tasto{0}>", page.Items.IndexOf ( scenario ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</scenari>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Scenario pages in the Omz format: only PPT scenarios, with where stored as "0#number".
		/// Redeclaring INodeEntity makes the interface map to the Parse below, so the containers
		/// that call Parse through INodeEntity get this format.
		/// </summary>
		internal class ScenariosOmzNode : ScenariosNode, INodeEntity
		{
			#region Constructors

			/// <summary>
			/// Runs after the protected parameterless base constructor, so the base XML reading
			/// does not run.
			/// </summary>
			internal ScenariosOmzNode ( XmlNode node )
			{
				try
				{
					foreach ( XmlNode child in node.ChildNodes )
					{
						var page = new ScenariosInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
						Pages.Add ( page );
						foreach ( XmlNode grandson in child.ChildNodes )
						{
							// I comandi all'interno delle pagine
							if ( grandson.Name.Contains ( @"tasto" ) )
							{
								// Keeps only the part after '#': "0#12" becomes Number "12". A
								// where without '#' has no second part and throws, which ends as
								// an internalError.
								var ppt = new PPTScenario ( grandson.SelectSingleNode ( @"descrizione" ).InnerText ) {Number = grandson.SelectSingleNode ( @"where" ).InnerText.Split ( '#' ) [1]};
								page.AddScenario ( ppt );
							}
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// The cast is valid because this constructor adds only PPTScenario items. Numbers are
			/// compared with surrounding spaces trimmed.
			/// </summary>
			internal bool CheckIfOmzAddressUsed ( string address )
			{
				return Pages.Exists ( p => p.Items.Exists ( i => ( (PPTScenario) i ).Number.Trim ( ) == address.Trim ( ) ) );
			}


			/// <summary>
			/// Hides the base Parse. A call through a ScenariosNode-typed reference still runs the
			/// base version; only calls through INodeEntity or this type reach this one. It writes
			/// where back as "0#" + Number, so "12" becomes "0#12" again.
			/// </summary>
			public new string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );

				xml.AppendLine ( @"<scenari>" );
				foreach ( ScenariosInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( Scenario scenario in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<tasto{0}>", page.Items.IndexOf ( scenario ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + scenario.Description + @"</descrizione>" );
						xml.AppendLine ( @"<where>" + string.Format ( @"0#{0}", ( (PPTScenario) scenario ).Number ) + @"</where>" );
						xml.AppendLine ( string.Format ( @"</tasto{0}>", page.Items.IndexOf ( scenario ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</scenari>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Standard light pages, each holding Light buttons with an open address and a type.
		/// </summary>
		internal class LightsNode : INodeEntity
		{
			#region Fields

			internal List<LightsInnerWebPage> Pages = new List<LightsInnerWebPage>();

			#endregion

			/// <summary>
			/// Lets LightsOmzNode read its own element names.
			/// </summary>
			protected LightsNode ( )
			{
			}

			#region Constructors

			internal LightsNode ( XmlNode node )
			{
				try
				{
					// Le pagine
					foreach ( XmlNode child in node.ChildNodes )
					{
						var page = new LightsInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
						Pages.Add ( page );
						foreach ( XmlNode grandson in child.ChildNodes )
						{
							// I comandi all'interno delle pagine
							if ( grandson.Name.Contains ( @"tasto" ) )
							{
								var light = new Light ( grandson.SelectSingleNode ( @"descrizione" ).InnerText );
								light.Address = grandson.SelectSingleNode ( @"open" ).InnerText;
								light.SetType ( grandson.SelectSingleNode ( @"tipo" ).InnerText );
								page.AddLight ( light );
							}
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Describes the light's where part through AutomationAddressUtility in actuator mode.
			/// </summary>
			internal string GetDescriptionFromAddress ( Light light )
			{
				var utility = new AutomationAddressUtility ( GenericUtilities.AppLanguage, false, 0, AddressType.actuator, false, false, true );
				var list = new ArrayList
				           {
				           	light.GetWhere ( )
				           };
				utility.SetValues ( list );
				return utility.GetDescription ( );
			}

			/// <summary>
			/// Reports whether another light already uses the same point address. The where part is
			/// the fourth '*' field with "##" removed; for example "*1*1*25##" gives "25".
			/// Non-numeric values, 0, "100" and any single-digit where are never treated as in use.
			/// The candidate is then compared as text with each light's GetWhere after the same
			/// filtering, so "05" and "5" do not match.
			/// </summary>
			internal bool CheckIfLightAddressUsed ( string address )
			{
				string where = address.Split ( '*' ) [ 3 ].Replace ( @"##", string.Empty );
				int value;

				if ( !int.TryParse ( where, out value ) )
				{
					return false;
				}

				if ( value == 0 || where == @"100" || ( where.Length == 1 && value < 10 ) )
				{
					return false;
				}

				foreach ( LightsInnerWebPage page in Pages )
				{
					foreach ( Light light in page.Items )
					{
						string mywhere = light.GetWhere ( );
						int temp;
						if ( int.TryParse ( mywhere, out temp ) && temp != 0 && mywhere != @"100" )
						{
							if ( mywhere.Length != 1 || temp >= 10 )
							{
								if ( mywhere == where )
								{
									return true;
								}
							}
						}
					}
				}

				return false;
			}


			/// <summary>
			/// Same layout as the scenarios, with each button writing descrizione, open and tipo.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<illuminazione>" );
				foreach ( LightsInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( Light light in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<tasto{0}>", page.Items.IndexOf ( light ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + light.Description + @"</descrizione>" );
						xml.AppendLine ( @"<open>" + light.Address + @"</open>" );
						xml.AppendLine ( @"<tipo>" + light.GetType ( ) + @"</tipo>" );
						xml.AppendLine ( string.Format ( @"</tasto{0}>", page.Items.IndexOf ( light ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</illuminazione>" );
				return xml.ToString ( );
			}

			internal void AddPage ( string description )
			{
				Pages.Add ( new LightsInnerWebPage ( description ) );
				return;
			}

			internal void RemovePage ( int index )
			{
				Pages.RemoveAt ( index );
				return;
			}

			internal void MovePage ( int newIndex, int oldIndex )
			{
				LightsInnerWebPage page = Pages [ oldIndex ];
				Pages [ oldIndex ] = null;
				if ( oldIndex < newIndex )
				{
					Pages.Insert ( newIndex + 1, page );
				}
				else if ( oldIndex > newIndex )
				{
					Pages.Insert ( newIndex, page );
				}

				Pages.Remove ( null );
				return;
			}

			#endregion
		}

		/// <summary>
		/// Omz light pages. They read where and type instead of open and tipo. Like
		/// ScenariosOmzNode, they redeclare INodeEntity so that containers reach the Parse below.
		/// </summary>
		internal class LightsOmzNode : LightsNode, INodeEntity
		{
			#region Constructors

			internal LightsOmzNode ( XmlNode node )
			{
				try
				{
					// Le pagine
					foreach ( XmlNode child in node.ChildNodes )
					{
						var page = new LightsInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
						Pages.Add ( page );
						foreach ( XmlNode grandson in child.ChildNodes )
						{
							// I comandi all'interno delle pagine
							if ( grandson.Name.Contains ( @"tasto" ) )
							{
								var light = new Light ( grandson.SelectSingleNode ( @"descrizione" ).InnerText );
								light.Address = grandson.SelectSingleNode ( @"where" ).InnerText;
								light.SetType ( grandson.SelectSingleNode ( @"type" ).InnerText );
								page.AddLight ( light );
							}
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// An address is taken only if a light has the same trimmed Omz number and the same
			/// OmzType.
			/// </summary>
			internal bool CheckIfOmzAddressUsed ( string address, OmzAddressTypes addressType )
			{
				return Pages.Exists ( p => p.Items.Exists ( l => l.GetOmzNumber ( ).Trim ( ) == address.Trim ( ) && l.OmzType == addressType ) );
			}


			/// <summary>
			/// Hides the base Parse and writes where and type instead of open and tipo.
			/// </summary>
			public new string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<illuminazione>" );
				foreach ( LightsInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( Light light in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<tasto{0}>", page.Items.IndexOf ( light ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + light.Description + @"</descrizione>" );
						xml.AppendLine ( @"<where>" + light.Address + @"</where>" );
						xml.AppendLine ( @"<type>" + light.GetType ( ) + @"</type>" );
						xml.AppendLine ( string.Format ( @"</tasto{0}>", page.Items.IndexOf ( light ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</illuminazione>" );
				return xml.ToString ( );
			}

			#endregion
		}

		/// <summary>
		/// Standard automation pages, each holding Automation buttons with an open address.
		/// </summary>
		internal class AutomationNode : INodeEntity
		{
			#region Fields

			internal List<AutomationInnerWebPage> Pages = new List<AutomationInnerWebPage>();

			#endregion

			#region Constructors

			/// <summary>
			/// This constructor has no try/catch, so a button missing descrizione or open throws
			/// its raw exception to the caller.
			/// </summary>
			internal AutomationNode ( XmlNode node )
			{
				// Le pagine
				foreach ( XmlNode child in node.ChildNodes )
				{
					var page = new AutomationInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
					Pages.Add ( page );
					foreach ( XmlNode grandson in child.ChildNodes )
					{
						// I comandi all'interno delle pagine
						if ( grandson.Name.Contains ( @"tasto" ) )
						{
							var automation = new Automation ( grandson.SelectSingleNode ( @"descrizione" ).InnerText ) {Address = grandson.SelectSingleNode ( @"open" ).InnerText};
							page.AddAutomation ( automation );
						}
					}
				}

				return;
			}

			#endregion

			#region Methods

			internal string GetDescriptionFromAddress ( Automation automation )
			{
				var utility = new AutomationAddressUtility ( GenericUtilities.AppLanguage, false, 0, AddressType.actuator, false, false, true );
				var list = new ArrayList
				           {
				           	automation.GetWhere ( )
				           };
				utility.SetValues ( list );
				return utility.GetDescription ( );
			}

			/// <summary>
			/// Same rules as LightsNode.CheckIfLightAddressUsed. For example "*2*1*31##" gives
			/// "31", which is compared as text with each automation's where; single digits, 0 and
			/// "100" are never reported as used.
			/// </summary>
			internal bool CheckIfAutomationAddressUsed ( string address )
			{
				string where = address.Split ( '*' ) [ 3 ].Replace ( @"##", string.Empty );
				int value;

				if ( !int.TryParse ( where, out value ) )
				{
					return false;
				}

				if ( value == 0 || where == @"100" || ( where.Length == 1 && value < 10 ) )
				{
					return false;
				}

				foreach ( AutomationInnerWebPage page in Pages )
				{
					foreach ( Automation automation in page.Items )
					{
						string mywhere = automation.GetWhere ( );
						int temp;
						if ( int.TryParse ( mywhere, out temp ) && temp != 0 && mywhere != @"100" )
						{
							if ( mywhere.Length != 1 || temp >= 10 )
							{
								if ( mywhere == where )
								{
									return true;
								}
							}
						}
					}
				}

				return false;
			}


			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<automatismi>" );
				foreach ( AutomationInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( Automation automation in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<tasto{0}>", page.Items.IndexOf ( automation ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + automation.Description + @"</descrizione>" );
						xml.AppendLine ( @"<open>" + automation.Address + @"</open>" );
						xml.AppendLine ( string.Format ( @"</tasto{0}>", page.Items.IndexOf ( automation ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</automatismi>" );
				return xml.ToString ( );
			}

			internal void AddPage ( string description )
			{
				Pages.Add ( new AutomationInnerWebPage ( description ) );
				return;
			}

			internal void RemovePage ( int index )
			{
				Pages.RemoveAt ( index );
				return;
			}

			internal void MovePage ( int newIndex, int oldIndex )
			{
				AutomationInnerWebPage page = Pages [ oldIndex ];
				Pages [ oldIndex ] = null;
				if ( oldIndex < newIndex )
				{
					Pages.Insert ( newIndex + 1, page );
				}
				else if ( oldIndex > newIndex )
				{
					Pages.Insert ( newIndex, page );
				}

				Pages.Remove ( null );
				return;
			}

			#endregion
		}

		/// <summary>
		/// Uses the base constructor and base Parse unchanged, so it reads and writes the same open
		/// elements. It adds only the Omz address check.
		/// </summary>
		internal class AutomationOmzNode : AutomationNode
		{
			#region Constructors

			internal AutomationOmzNode ( XmlNode node ) : base ( node )
			{
			}

			#endregion


			internal bool CheckIfOmzAddressUsed ( string address, OmzAddressTypes addressType )
			{
				return Pages.Exists ( p => p.Items.Exists ( a => a.GetOmzNumber ( ).Trim ( ) == address.Trim ( ) && a.OmzType == addressType ) );
			}
		}

		/// <summary>
		/// The appliance buttons. Only their descriptions are stored.
		/// </summary>
		internal class AppliancesNode : INodeEntity
		{
			#region Constructors

			internal AppliancesNode ( XmlNode node )
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					var appliance = new Appliance ( );
					appliance.Description = child.SelectSingleNode ( @"descrizione" ).InnerText;
					_appliances.Add ( appliance );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// The open address is not stored; it is built from the list position. The first
			/// appliance gets "*3*2*#1*##" and the second "*3*2*#2*##", so reordering or removing
			/// appliances changes the addresses written.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<elettrodomestici>" );
				foreach ( Appliance appliance in _appliances )
				{
					xml.AppendLine ( string.Format ( @"<tasto{0}>", _appliances.IndexOf ( appliance ) + 1 ) );
					xml.AppendLine ( @"<descrizione>" + appliance.Description + @"</descrizione>" );
					xml.AppendLine ( @"<open>" + string.Format ( @"*3*2*#{0}*##", _appliances.IndexOf ( appliance ) + 1 ) + @"</open>" );
					xml.AppendLine ( string.Format ( @"</tasto{0}>", _appliances.IndexOf ( appliance ) + 1 ) );
				}

				xml.Append ( @"</elettrodomestici>" );
				return xml.ToString ( );
			}

			#endregion

			#region Fields

			private readonly List<Appliance> _appliances = new List<Appliance>();

			#endregion

			#region Properties

			internal List<Appliance> GetAppliances
			{
				get
				{
					return _appliances;
				}
			}

			#endregion

			#region Methods

			/// <summary>
			/// Names the new appliance from the count plus one.
			/// </summary>
			internal void AddAppliance ( )
			{
				var appliance = new Appliance ( );
				appliance.Description = Lang.description_applianceFormat ( _appliances.Count + 1 );
				GetAppliances.Add ( appliance );
				return;
			}

			#endregion
		}

		/// <summary>
		/// Temperature control in the standard format: at most one 99-zone control unit or several
		/// 4-zone units, plus uncontrolled zones and external probes. Each is read from its own
		/// sibling element under pagine_web.
		/// </summary>
		internal class TempControlNode : INodeEntity
		{
			/// <summary>
			/// Lets TempControlOmzNode read its own page-based format instead.
			/// </summary>
			protected TempControlNode ( )
			{
			}
			#region Enumerations

			internal enum ControlUnitTypes
			{
				Zones99 = 1,
				Zones4 = 2,
			}

			#endregion

			#region Fields

			private readonly List<ControlUnit> _controlUnits = new List<ControlUnit>();
			private readonly List<Zone> _notControlledZones = new List<Zone>();
			private readonly List<ExternalProbe> _externalProbesZones = new List<ExternalProbe>();
			internal string TemperatureControlDiagnostics = @"0";

			#endregion

			#region Constructors

			/// <summary>
			/// Control unit ids are handed out from 1 in reading order. It has no try/catch, so
			/// malformed entries, such as a non-numeric num or an unknown tipo, throw their raw
			/// exceptions.
			/// </summary>
			internal TempControlNode ( XmlNode node )
			{
				int controlUnitId = 0;
				foreach ( XmlNode child in node.ChildNodes )
				{
					// Prelevo della unità di controllo a 99 zone
					if ( child.Name == @"termo" )
					{
						// mail_diag is optional; the field keeps its "0" default when it is
						// missing.
						if ( child.SelectSingleNode ( @"mail_diag" ) != null )
						{
							TemperatureControlDiagnostics = child.SelectSingleNode ( @"mail_diag" ).InnerText;
						}

						// A 99-zone unit is created only when termo has a zone child. Its zone,
						// prog_inv, prog_est, sce_inv and sce_est children are then read, with
						// winter and summer programs told apart by the section they come from.
						if ( child.SelectSingleNode ( @"zone" ) != null )
						{
							ControlUnit controlUnit = new ControlUnit99Zones ( ++controlUnitId );
							ControlUnits.Add ( controlUnit );

							foreach ( XmlNode term in child )
							{
								if ( !term.Name.Contains ( @"mail_diag" ) )
								{
									if ( term.Name.Contains ( @"zone" ) )
									{
										foreach ( XmlNode zone in term )
										{
											var cuZone = new ControlUnitZone ( zone.SelectSingleNode ( @"nome" ).InnerText,
																			   int.Parse ( zone.SelectSingleNode ( @"num" ).InnerText ) );
											// Enum.Parse also accepts the numeric text that Parse
											// writes, so "1" maps to the enum member whose value
											// is 1.
											cuZone.Type = (ControlUnitZone.TypeOfZones) Enum.Parse ( typeof ( ControlUnitZone.TypeOfZones ),
																									 zone.SelectSingleNode ( @"tipo" ).InnerText );
											cuZone.Fancoil = zone.SelectSingleNode ( @"fan-coil" ).InnerText;
											controlUnit.AddZone ( cuZone );
										}
									}

									if ( term.Name.Contains ( @"prog_inv" ) )
									{
										foreach ( XmlNode program in term )
										{
											ControlUnitProgram cuProgram = new ControlUnitWinterProgram ( program.SelectSingleNode ( @"nome" ).InnerText,
																										  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
											controlUnit.AddProgram ( cuProgram );
										}
									}

									if ( term.Name.Contains ( @"prog_est" ) )
									{
										foreach ( XmlNode program in term )
										{
											ControlUnitProgram cuProgram = new ControlUnitSummerProgram ( program.SelectSingleNode ( @"nome" ).InnerText,
																										  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
											controlUnit.AddProgram ( cuProgram );
										}
									}

									if ( term.Name.Contains ( @"sce_inv" ) )
									{
										foreach ( XmlNode program in term )
										{
											ControlUnitProgram cuProgram = new ControlUnitWinterProgram ( program.SelectSingleNode ( @"nome" ).InnerText,
																										  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
											controlUnit.AddScenarioProgram ( cuProgram );
										}
									}

									if ( term.Name.Contains ( @"sce_est" ) )
									{
										foreach ( XmlNode program in term )
										{
											ControlUnitProgram cuProgram = new ControlUnitSummerProgram ( program.SelectSingleNode ( @"nome" ).InnerText,
																										  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
											controlUnit.AddScenarioProgram ( cuProgram );
										}
									}
								}
							}
						}
					}

					// Prelevo delle termoregolazioni a 4 zone
					if ( ControlUnits.Exists ( cu => cu is ControlUnit99Zones ) == false )
					{
						if ( child.Name.Contains ( @"termo_CU4Z" ) )
						{
							ControlUnit controlUnit = new ControlUnit4Zones ( ++controlUnitId );
							ControlUnits.Add ( controlUnit );

							foreach ( XmlNode term in child )
							{
								if ( term.Name.Contains ( @"zones" ) )
								{
									foreach ( XmlNode zone in term )
									{
										var cuZone = new ControlUnitZone ( zone.SelectSingleNode ( @"name" ).InnerText,
																		   int.Parse ( zone.SelectSingleNode ( @"num" ).InnerText ) );
										cuZone.Type = (ControlUnitZone.TypeOfZones) Enum.Parse ( typeof ( ControlUnitZone.TypeOfZones ),
																								 zone.SelectSingleNode ( @"type" ).InnerText );
										cuZone.Fancoil = zone.SelectSingleNode ( @"fan-coil" ).InnerText;
										controlUnit.AddZone ( cuZone );
									}
								}

								if ( term.Name.Contains ( @"winter_prog" ) )
								{
									foreach ( XmlNode program in term )
									{
										ControlUnitProgram cuProgram = new ControlUnitWinterProgram ( program.SelectSingleNode ( @"name" ).InnerText,
																									  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
										controlUnit.AddProgram ( cuProgram );
									}
								}

								if ( term.Name.Contains ( @"summer_prog" ) )
								{
									foreach ( XmlNode program in term )
									{
										ControlUnitProgram cuProgram = new ControlUnitSummerProgram ( program.SelectSingleNode ( @"name" ).InnerText,
																									  int.Parse ( program.SelectSingleNode ( @"num" ).InnerText ) );
										controlUnit.AddProgram ( cuProgram );
									}
								}
							}
						}
					}

					// Prelevo delle zone non controllate
					if ( child.Name.Contains ( @"termo_uncontrolled_zone" ) )
					{
						foreach ( XmlNode term in child )
						{
							var zone = new Zone ( term.SelectSingleNode ( @"name" ).InnerText, int.Parse ( term.SelectSingleNode ( @"num" ).InnerText ) );
							_notControlledZones.Add ( zone );
						}
					}

					// Prelevo delle sonde esterne
					if ( child.Name.Contains ( @"termo_external_probes" ) )
					{
						foreach ( XmlNode term in child )
						{
							string name = term.SelectSingleNode ( @"name" ).InnerText;
							int scsAdd = int.Parse ( term.SelectSingleNode ( @"scs" ).InnerText );
							string num = term.SelectSingleNode ( @"num" ).InnerText;
							var zone = new ExternalProbe ( name, scsAdd, num );
							_externalProbesZones.Add ( zone );
						}
					}
				}
			}

			#endregion

			#region Methods

			/// <summary>
			/// Counts the units of one kind. Any value outside the two enum members gives -1.
			/// </summary>
			internal int CountControlUnits ( ControlUnitTypes controlUnitTypes )
			{
				switch ( controlUnitTypes )
				{
					case ControlUnitTypes.Zones99:
						return _controlUnits.FindAll ( cu => cu is ControlUnit99Zones ).Count;

					case ControlUnitTypes.Zones4:
						return _controlUnits.FindAll ( cu => cu is ControlUnit4Zones ).Count;

					default:
						return -1;
				}
			}

			/// <summary>
			/// Adds a unit of the given kind with the lowest free id, starting from 0, and returns
			/// that id, or -1 when none is free. Ids loaded from XML start at 1, so the first unit
			/// added to a loaded project can get 0.
			/// </summary>
			internal int AddControlUnit ( ControlUnitTypes controlUnitTypes )
			{
				int controlUnitId = GetControlUnitFreeId ( );
				if ( controlUnitId != -1 )
				{
					switch ( controlUnitTypes )
					{
						case ControlUnitTypes.Zones99:
							ControlUnits.Add ( new ControlUnit99Zones ( controlUnitId ) );
							break;

						case ControlUnitTypes.Zones4:
							ControlUnits.Add ( new ControlUnit4Zones ( controlUnitId ) );
							break;
					}
				}

				return controlUnitId;
			}

			/// <summary>
			/// The first zone of any unit, and every zone of a 99-zone unit, takes the first free
			/// address. Later zones of a 4-zone unit follow on from the last zone: after zone "5"
			/// the next is 6. The new zone's description is numbered from the unit's zone count
			/// plus one.
			/// </summary>
			internal void AddControlUnitZone ( ControlUnit controlUnit, bool isFirst )
			{
				if ( !isFirst && controlUnit is ControlUnit4Zones )
				{
					controlUnit.AddZone ( new ControlUnitZone ( Lang.description_controlUnitZonesFormat ( controlUnit.Zones.Count + 1 ),
																int.Parse ( controlUnit.Zones [ controlUnit.Zones.Count - 1 ].Address ) + 1 ) );
				}
				else
				{
					controlUnit.AddZone ( new ControlUnitZone ( Lang.description_controlUnitZonesFormat ( controlUnit.Zones.Count + 1 ),
																GetFirstFreeZoneAddress ( controlUnit is ControlUnit4Zones ) ) );
				}

				return;
			}

			internal void AddNotControlledZone ( )
			{
				_notControlledZones.Add ( new Zone ( Lang.description_zonesFormat ( _notControlledZones.Count + 1 ), GetFirstFreeZoneAddress ( false ) ) );
				return;
			}

			internal void AddExternalProbeZone ( )
			{
				_externalProbesZones.Add ( new ExternalProbe ( Lang.description_zonesFormat ( _externalProbesZones.Count + 1 ), GetFirstFreeExternalProbeZoneAddress ( ) ) );
				return;
			}

			internal ControlUnit GetControlUnitById ( int id )
			{
				return ControlUnits.Find ( cu => cu.Id == id );
			}

			/// <summary>
			/// Shows a control-unit zone address with at least two digits, so "3" shows as "03".
			/// </summary>
			internal string GetZoneDescriptionFromAddress ( ControlUnitZone zone )
			{
				return zone.Address.PadLeft ( 2, '0' );
			}

			/// <summary>
			/// External probes show their address as it is. Other zones are padded like
			/// control-unit zones.
			/// </summary>
			internal string GetZoneDescriptionFromAddress ( Zone zone )
			{
				return zone is ExternalProbe ? zone.Address : zone.Address.PadLeft ( 2, '0' );
			}

			/// <summary>
			/// An address is used if any control unit reports it for this kind, or if an
			/// uncontrolled zone collides with it.
			/// </summary>
			internal bool CheckIfZoneAddressUsed ( int address, bool isControlUnit4Zones )
			{
				return ControlUnits.Exists ( cu => cu.CheckIfZoneAddressUsed ( address, isControlUnit4Zones ) ) || CheckIfNotControlledZoneAddressUsed ( address, isControlUnit4Zones );
			}

			/// <summary>
			/// Returns the lowest address from 1 to 99 that CheckIfZoneAddressUsed reports free, or
			/// throws noMoreFreeAddress.
			/// </summary>
			internal int GetFirstFreeZoneAddress ( bool isControlUnit4Zones )
			{
				for ( int i = 1; i <= 99; i++ )
				{
					if ( !CheckIfZoneAddressUsed ( i, isControlUnit4Zones ) )
					{
						return i;
					}
				}

				throw new Exceptions.BTException ( (int) ErrorCodes.noMoreFreeAddress );
			}

			/// <summary>
			/// Returns the lowest probe address from 1 to 9 that no probe uses, or throws
			/// noMoreFreeAddress.
			/// </summary>
			internal int GetFirstFreeExternalProbeZoneAddress ( )
			{
				for ( int i = 1; i <= 9; i++ )
				{
					if ( !CheckIfExternalProbeAddressUsed ( i ) )
					{
						return i;
					}
				}

				throw new Exceptions.BTException ( (int) ErrorCodes.noMoreFreeAddress );
			}

			internal bool CheckIfExternalProbeAddressUsed ( int address )
			{
				if ( ExternalProbesZones.Exists ( z => int.Parse ( z.Address ) == address ) )
				{
					return true;
				}

				return false;
			}


			/// <summary>
			/// For a 4-zone unit the check covers the four addresses starting at address: 5 checks
			/// 5, 6, 7 and 8. Otherwise only the single address is checked.
			/// </summary>
			private bool CheckIfNotControlledZoneAddressUsed ( int address, bool isControlUnit4Zones )
			{
				if ( !isControlUnit4Zones )
				{
					return NotControlledZones.Exists ( z => int.Parse ( z.Address ) == address );
				}

				for ( int i = address; i <= address + 3; i++ )
				{
					if ( NotControlledZones.Exists ( z => int.Parse ( z.Address ) == i ) )
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Returns the lowest non-negative id that no unit has.
			/// </summary>
			private int GetControlUnitFreeId ( )
			{
				for ( int i = 0; i < int.MaxValue; i++ )
				{
					int numToCheck = i;
					if ( !ControlUnits.Exists ( cu => cu.Id == numToCheck ) )
					{
						return i;
					}
				}

				return -1;
			}

			/// <summary>
			/// Writes termo first, with mail_diag and the sections of the first 99-zone unit if
			/// there is one, then each 4-zone unit, then uncontrolled zones, then external probes.
			/// The last element written is closed with Append instead of AppendLine, so the
			/// fragment ends without a newline like the others.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				int controlUnitId = 0;

				// Scrivo la unità di controllo a 99 zone o delle termoregolazioni a 4 zone
				xml.AppendLine ( @"<termo>" );
				xml.AppendLine ( @"<mail_diag>" + TemperatureControlDiagnostics + @"</mail_diag>" );
				var controlUnit = (ControlUnit99Zones) _controlUnits.Find ( cu => cu is ControlUnit99Zones );
				// Se ne ho configurata una unità di controllo a 99 allora scrivo codice per lei
				if ( controlUnit != null )
				{
					xml.AppendLine ( @"<zone>" );
					foreach ( ControlUnitZone zone in controlUnit.Zones )
					{
						xml.AppendLine ( string.Format ( @"<zona{0}>", controlUnit.Zones.IndexOf ( zone ) + 1 ) );
						xml.AppendLine ( @"<num>" + zone.Address + @"</num>" );
						xml.AppendLine ( @"<nome>" + zone.Description + @"</nome>" );
						xml.AppendLine ( @"<tipo>" + (int) zone.Type + @"</tipo>" );
						xml.AppendLine ( @"<fan-coil>" + zone.Fancoil + @"</fan-coil>" );
						xml.AppendLine ( string.Format ( @"</zona{0}>", controlUnit.Zones.IndexOf ( zone ) + 1 ) );
					}

					xml.AppendLine ( @"</zone>" );
					xml.AppendLine ( @"<prog_inv>" );
					int winterPrograms = 0;
					// Programs are split by type. Winter ones become progriN and summer ones
					// progreN, each numbered from 1; the scenario programs below become sceniN and
					// sceneN.
					foreach ( ControlUnitProgram program in controlUnit.Programs )
					{
						if ( program is ControlUnitWinterProgram )
						{
							winterPrograms++;
							xml.AppendLine ( string.Format ( @"<progri{0}>", winterPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<nome>" + program.Description + @"</nome>" );
							xml.AppendLine ( string.Format ( @"</progri{0}>", winterPrograms ) );
						}
					}

					xml.AppendLine ( @"</prog_inv>" );
					xml.AppendLine ( @"<prog_est>" );
					int summerPrograms = 0;
					foreach ( ControlUnitProgram program in controlUnit.Programs )
					{
						if ( program is ControlUnitSummerProgram )
						{
							summerPrograms++;
							xml.AppendLine ( string.Format ( @"<progre{0}>", summerPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<nome>" + program.Description + @"</nome>" );
							xml.AppendLine ( string.Format ( @"</progre{0}>", summerPrograms ) );
						}
					}

					xml.AppendLine ( @"</prog_est>" );
					xml.AppendLine ( @"<sce_inv>" );
					int winterScenarioPrograms = 0;
					foreach ( ControlUnitProgram program in controlUnit.ScenarioPrograms )
					{
						if ( program is ControlUnitWinterProgram )
						{
							winterScenarioPrograms++;
							xml.AppendLine ( string.Format ( @"<sceni{0}>", winterScenarioPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<nome>" + program.Description + @"</nome>" );
							xml.AppendLine ( string.Format ( @"</sceni{0}>", winterScenarioPrograms ) );
						}
					}

					xml.AppendLine ( @"</sce_inv>" );
					xml.AppendLine ( @"<sce_est> " );
					int summerScenarioPrograms = 0;
					foreach ( ControlUnitProgram program in controlUnit.ScenarioPrograms )
					{
						if ( program is ControlUnitSummerProgram )
						{
							summerScenarioPrograms++;
							xml.AppendLine ( string.Format ( @"<scene{0}>", summerScenarioPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<nome>" + program.Description + @"</nome>" );
							xml.AppendLine ( string.Format ( @"</scene{0}>", summerScenarioPrograms ) );
						}
					}

					xml.AppendLine ( @"</sce_est>" );
				}

				if ( _notControlledZones.Count != 0 || _externalProbesZones.Count != 0 || _controlUnits.FindAll ( cu => cu is ControlUnit4Zones ).Count != 0 )
				{
					xml.AppendLine ( @"</termo>" );
				}
				else
				{
					xml.Append ( @"</termo>" );
				}

				// Scrivo la unità di controllo a 4 zone
				foreach ( ControlUnit cu in _controlUnits.FindAll ( cu => cu is ControlUnit4Zones ) )
				{
					++controlUnitId;
					xml.AppendLine ( string.Format ( @"<termo_CU4Z_{0}>", controlUnitId ) );
					xml.AppendLine ( string.Format ( @"<name>{0}</name>", Lang.genericText_controlUnit4ZonesFormat ( controlUnitId ) ) );
					xml.AppendLine ( @"<zones>" );
					foreach ( ControlUnitZone cuz in cu.Zones )
					{
						xml.AppendLine ( string.Format ( @"<zone{0}>", ( cu.Zones.IndexOf ( cuz ) + 1 ) ) );
						xml.AppendLine ( @"<num>" + cuz.Address + @"</num>" );
						xml.AppendLine ( @"<name>" + cuz.Description + @"</name>" );
						xml.AppendLine ( @"<type>" + (int) cuz.Type + @"</type>" );
						xml.AppendLine ( @"<fan-coil>" + cuz.Fancoil + @"</fan-coil>" );
						xml.AppendLine ( string.Format ( @"</zone{0}>", ( cu.Zones.IndexOf ( cuz ) + 1 ) ) );
					}

					xml.AppendLine ( @"</zones>" );
					xml.AppendLine ( @"<winter_prog>" );
					int winterPrograms = 0;
					foreach ( ControlUnitProgram program in cu.Programs )
					{
						if ( program is ControlUnitWinterProgram )
						{
							winterPrograms++;
							xml.AppendLine ( string.Format ( @"<prog{0}>", winterPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<name>" + program.Description + @"</name>" );
							xml.AppendLine ( string.Format ( @"</prog{0}>", winterPrograms ) );
						}
					}

					xml.AppendLine ( @"</winter_prog>" );
					xml.AppendLine ( @"<summer_prog>" );
					int summerPrograms = 0;
					foreach ( ControlUnitProgram program in cu.Programs )
					{
						if ( program is ControlUnitSummerProgram )
						{
							summerPrograms++;
							xml.AppendLine ( string.Format ( @"<prog{0}>", summerPrograms ) );
							xml.AppendLine ( @"<num>" + program.Number + @"</num>" );
							xml.AppendLine ( @"<name>" + program.Description + @"</name>" );
							xml.AppendLine ( string.Format ( @"</prog{0}>", summerPrograms ) );
						}
					}

					xml.AppendLine ( @"</summer_prog>" );
					// A trailing newline is added unless this unit is the last in the list and no
					// uncontrolled zones or probes follow.
					if ( _notControlledZones.Count != 0 || _externalProbesZones.Count != 0 || _controlUnits.IndexOf ( cu ) != ( _controlUnits.Count - 1 ) )
					{
						xml.AppendLine ( string.Format ( @"</termo_CU4Z_{0}>", controlUnitId ) );
					}
					else
					{
						xml.Append ( string.Format ( @"</termo_CU4Z_{0}>", controlUnitId ) );
					}
				}

				// Scrivo le zone non controllate
				if ( _notControlledZones.Count != 0 )
				{
					xml.AppendLine ( @"<termo_uncontrolled_zone>" );
					foreach ( Zone zone in _notControlledZones )
					{
						xml.AppendLine ( string.Format ( @"<zone{0}>", _notControlledZones.IndexOf ( zone ) + 1 ) );
						xml.AppendLine ( @"<num>" + zone.Address + @"</num>" );
						xml.AppendLine ( @"<name>" + zone.Description + @"</name>" );
						xml.AppendLine ( string.Format ( @"</zone{0}>", _notControlledZones.IndexOf ( zone ) + 1 ) );
					}

					if ( _externalProbesZones.Count != 0 )
					{
						xml.AppendLine ( @"</termo_uncontrolled_zone>" );
					}
					else
					{
						xml.Append ( @"</termo_uncontrolled_zone>" );
					}
				}

				// Scrivo le sonde esterne
				if ( _externalProbesZones.Count != 0 )
				{
					xml.AppendLine ( @"<termo_external_probes>" );
					foreach ( ExternalProbe probe in _externalProbesZones )
					{
						xml.AppendLine ( string.Format ( @"<probe{0}>", _externalProbesZones.IndexOf ( probe ) + 1 ) );
						xml.AppendLine ( @"<name>" + probe.Description + @"</name>" );
						xml.AppendLine ( @"<scs>" + probe.Address + @"</scs>" );
						xml.AppendLine ( @"<num>" + probe.SensorAddress + @"</num>" );
						xml.AppendLine ( string.Format ( @"</probe{0}>", _externalProbesZones.IndexOf ( probe ) + 1 ) );
					}

					xml.Append ( @"</termo_external_probes>" );
				}

				return xml.ToString ( );
			}

			#endregion

			#region Properties

			internal List<ControlUnit> ControlUnits
			{
				get
				{
					return _controlUnits;
				}
			}

			internal List<Zone> NotControlledZones
			{
				get
				{
					return _notControlledZones;
				}
			}

			internal List<ExternalProbe> ExternalProbesZones
			{
				get
				{
					return _externalProbesZones;
				}
			}


			#endregion
		}

		/// <summary>
		/// Temperature control in the Omz format: pages of devices inside a single termo element.
		/// Like the other Omz nodes, it redeclares INodeEntity so that containers reach the Parse
		/// below.
		/// </summary>
		internal class TempControlOmzNode : TempControlNode, INodeEntity
		{
			internal List<TempControlInnerWebPage> Pages = new List<TempControlInnerWebPage>();

			/// <summary>
			/// Receives the termo element itself. It uses the protected base constructor, so the
			/// base lists stay empty and only Pages and mail_diag are filled.
			/// </summary>
			internal TempControlOmzNode ( XmlNode node )
			{
				try
				{
					foreach ( XmlNode child in node.ChildNodes )
					{
						if ( child.Name.Contains ( @"mail_diag" ) )
						{
							TemperatureControlDiagnostics = child.InnerText;
						}

						else if ( child.Name.Contains ( @"pagina" ) )
						{
							var page = new TempControlInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
							Pages.Add ( page );
							foreach ( XmlNode grandson in child.ChildNodes )
							{
								// I comandi all'interno delle pagine
								if ( grandson.Name.Contains ( @"device" ) )
								{
									var tempControl = new TempControl ( grandson.SelectSingleNode ( @"descrizione" ).InnerText );
									tempControl.Address = grandson.SelectSingleNode ( @"address" ).InnerText;
									tempControl.SetObjectType ( grandson.SelectSingleNode ( @"type" ).InnerText );
									page.AddTempControl ( tempControl );
								}
							}
						}
					}
				}

				catch
				{
					throw new Exceptions.BTException ( (int) ErrorCodes.internalError );
				}

				return;
			}

			/// <summary>
			/// An address is taken only if a device has the same trimmed Omz number and the same
			/// OmzType.
			/// </summary>
			internal bool CheckIfOmzAddressUsed ( string address, OmzAddressTypes addressType )
			{
				return Pages.Exists ( p => p.Items.Exists ( t => t.GetOmzNumber ( ).Trim ( ) == address.Trim ( ) && t.OmzType == addressType ) );
			}

			/// <summary>
			/// Hides the base Parse. It writes mail_diag, then each page with its devices numbered
			/// deviceN from their list position.
			/// </summary>
			public new string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );

				xml.AppendLine ( @"<termo>" );
				xml.AppendLine ( @"<mail_diag>" + TemperatureControlDiagnostics + @"</mail_diag>" );
				foreach ( TempControlInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( TempControl tempControl in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<device{0}>", page.Items.IndexOf ( tempControl ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + tempControl.Description + @"</descrizione>" );
						xml.AppendLine ( @"<address>" + tempControl.Address + @"</address>" );
						xml.AppendLine ( @"<type>" + tempControl.GetObjectType ( ) + @"</type>" );
						xml.AppendLine ( string.Format ( @"</device{0}>", page.Items.IndexOf ( tempControl ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</termo>" );
				return xml.ToString ( );
			}

			internal void AddPage ( string description )
			{
				Pages.Add ( new TempControlInnerWebPage ( description ) );
				return;
			}

			internal void RemovePage ( int index )
			{
				Pages.RemoveAt ( index );
				return;
			}

			internal void MovePage ( int newIndex, int oldIndex )
			{
				TempControlInnerWebPage page = Pages [ oldIndex ];
				Pages [ oldIndex ] = null;
				if ( oldIndex < newIndex )
				{
					Pages.Insert ( newIndex + 1, page );
				}
				else if ( oldIndex > newIndex )
				{
					Pages.Insert ( newIndex, page );
				}

				Pages.Remove ( null );
				return;
			}
		}

		/// <summary>
		/// Alarm auxiliaries and zones, kept in one list that callers can reorder.
		/// </summary>
		internal class AlarmsNode : INodeEntity
		{
			#region Enumerations

			internal enum AlarmTypes
			{
				Auxiliary = 1,
				Zone = 2,
			}

			#endregion

			#region Constructors

			/// <summary>
			/// Auxiliary numbers come from the tag names: ausiliario3 gives number 3, with the tag
			/// text as its description. This constructor has no try/catch, so malformed tags throw
			/// their raw exceptions.
			/// </summary>
			internal AlarmsNode ( XmlNode node )
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					if ( child.Name.Contains ( @"ausiliari" ) )
					{
						foreach ( XmlNode tag in child.ChildNodes )
						{
							if ( tag.Name.Contains ( @"ausiliario" ) )
							{
								string num = tag.Name.Replace ( @"ausiliario", string.Empty );
								_alarms.Add ( new Auxiliary ( int.Parse ( num ), tag.InnerText ) );
							}
						}
					}

					if ( child.Name.Contains ( @"zone" ) )
					{
						foreach ( XmlNode tag in child.ChildNodes )
						{
							// The length limit keeps only zona1 to zona99. It leaves out the
							// longer is_mon_zonaN siblings, which also contain "zona"; the
							// matching is_mon_zonaN supplies each zone's camera mode.
							if ( tag.Name.Contains ( @"zona" ) && tag.Name.Length <= "zona".Length + 2 )
							{
								string num = tag.Name.Replace ( @"zona", string.Empty );
								var zone = new AlarmZone ( tag.InnerText, int.Parse ( num ) );
								zone.SurvCameraMode = child.SelectSingleNode ( string.Format ( @"is_mon_zona{0}", num ) ).InnerText;
								_alarms.Add ( zone );
							}
						}
					}
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Both calls to GetAlarmFreeNumber return the same number, because nothing changes
			/// between them. The description is the default text for that number.
			/// </summary>
			internal void AddAuxiliary ( )
			{
				_alarms.Add ( new Auxiliary ( GetAlarmFreeNumber ( AlarmTypes.Auxiliary ), GetDefaultDescriptionFromNumber ( GetAlarmFreeNumber ( AlarmTypes.Auxiliary ) ) ) );
				return;
			}

			/// <summary>
			/// The zone is named from the current zone count plus one and numbered with the lowest
			/// free zone number.
			/// </summary>
			internal void AddZone ( )
			{
				_alarms.Add ( new AlarmZone ( Lang.description_alarmZonesFormat ( _alarms.FindAll ( al => al is AlarmZone ).Count + 1 ), GetAlarmFreeNumber ( AlarmTypes.Zone ) ) );
				return;
			}

			/// <summary>
			/// Inserts one slot earlier and then removes the old copy, which has shifted one place
			/// on. For example, moving C in A, B, C gives A, C, B, C and then A, C, B. It returns
			/// false when the alarm is missing or already first.
			/// </summary>
			internal bool MoveUpAlarm ( Alarm alarm )
			{
				if ( !_alarms.Contains ( alarm ) )
				{
					return false;
				}

				if ( _alarms.IndexOf ( alarm ) == 0 )
				{
					return false;
				}

				int index = _alarms.IndexOf ( alarm );
				_alarms.Insert ( index - 1, alarm );
				_alarms.RemoveAt ( index + 1 );
				return true;
			}

			/// <summary>
			/// Inserts two slots on and then removes the original. For example, moving A in A, B, C
			/// gives A, B, A, C and then B, A, C. It returns false when the alarm is missing or
			/// already last.
			/// </summary>
			internal bool MoveDownAlarm ( Alarm alarm )
			{
				if ( !_alarms.Contains ( alarm ) )
				{
					return false;
				}

				if ( _alarms.IndexOf ( alarm ) == _alarms.Count - 1 )
				{
					return false;
				}

				int index = _alarms.IndexOf ( alarm );
				_alarms.Insert ( index + 2, alarm );
				_alarms.RemoveAt ( index );
				return true;
			}

			internal int CountAlarms ( AlarmTypes alarmTypes )
			{
				switch ( alarmTypes )
				{
					case AlarmTypes.Auxiliary:
						return _alarms.FindAll ( al => al is Auxiliary ).Count;

					case AlarmTypes.Zone:
						return _alarms.FindAll ( al => al is AlarmZone ).Count;

					default:
						return -1;
				}
			}

			/// <summary>
			/// Numbers are compared as integers and only against alarms of the requested kind, so
			/// auxiliary 3 and zone 3 can both exist.
			/// </summary>
			internal bool CheckIfAlarmNumberUsed ( int number, AlarmTypes alarmTypes )
			{
				if ( alarmTypes == AlarmTypes.Auxiliary )
				{
					return _alarms.Exists ( z => int.Parse ( z.Number ) == number && z is Auxiliary );
				}
				return _alarms.Exists ( z => int.Parse ( z.Number ) == number && z is AlarmZone );
			}

			/// <summary>
			/// Auxiliaries use numbers 1 to 9 and zones 1 to 8. It returns the lowest number free
			/// for that kind, or -1 when the range is full.
			/// </summary>
			private int GetAlarmFreeNumber ( AlarmTypes alarmTypes )
			{
				for ( int i = 1; i <= ( alarmTypes == AlarmTypes.Auxiliary ? 9 : 8 ); i++ )
				{
					int numToCheck = i;
					if ( !_alarms.Exists ( al => int.Parse ( al.Number ) == numToCheck && ( alarmTypes == AlarmTypes.Auxiliary ? al is Auxiliary : al is AlarmZone ) ) )
					{
						return i;
					}
				}

				return -1;
			}

			/// <summary>
			/// Grid text for an alarm. A zone also shows whether its camera mode is enabled, where
			/// "0" means disabled. AlarmsOmzNode overrides this to leave the camera mode out.
			/// </summary>
			internal virtual string GetDescriptionFromParams ( Alarm alarm )
			{
				if ( alarm is Auxiliary )
				{
					return Lang.genericText_auxiliaryDescFormat ( alarm.Number );
				}
				return Lang.genericText_alarmZoneDescFormat ( alarm.Number, ( ( (AlarmZone) alarm ).SurvCameraMode == @"0" ? Lang.genericText_disabled : Lang.genericText_enabled ) );
			}

			/// <summary>
			/// Default auxiliary descriptions by number, with 5, 6 and 7 sharing the generic
			/// technical text. Numbers outside 1 to 9 give an empty string.
			/// </summary>
			internal string GetDefaultDescriptionFromNumber ( int number )
			{
				switch ( number )
				{
					case 1:
						return Lang.genericText_gazLeak;

					case 2:
						return Lang.genericText_freezer;

					case 3:
						return Lang.genericText_flood;

					case 4:
						return Lang.genericText_emergencyCall;

					case 5:
					case 6:
					case 7:
						return Lang.genericText_technicalGeneric;

					case 8:
						return Lang.genericText_fire;

					case 9:
						return Lang.genericText_telerescue;

					default:
						return string.Empty;
				}
			}

			private static int CompareNum ( Alarm x, Alarm y )
			{
				return x.Number.CompareTo ( y.Number );
			}
			/// <summary>
			/// Writes the alarms sorted by number on a copy, so the order callers set does not
			/// affect the output. When any alarm exists, both the ausiliari and zone sections are
			/// written, even if one of them is empty; every auxiliary gets isallarmN set to 1.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<allarmi>" );
				List<Alarm> sortedAlarms = new List<Alarm> ( );
				foreach ( Alarm item in _alarms )
				{
					sortedAlarms.Add ( item );
				}
				sortedAlarms.Sort ( CompareNum );
				if ( sortedAlarms.Count != 0 )
				{
					xml.AppendLine ( @"<ausiliari>" );
					foreach ( Alarm alarm in sortedAlarms )
					{
						if ( alarm is Auxiliary )
						{
							xml.AppendLine ( string.Format ( @"<ausiliario{0}>", alarm.Number ) + alarm.Description + string.Format ( @"</ausiliario{0}>", alarm.Number ) );
							xml.AppendLine ( string.Format ( @"<isallarm{0}>1</isallarm{0}>", alarm.Number ) );
						}
					}
					xml.AppendLine ( @"</ausiliari>" );
					xml.AppendLine ( @"<zone>" );
					foreach ( Alarm alarm in sortedAlarms )
					{
						if ( alarm is AlarmZone )
						{
							xml.AppendLine ( string.Format ( @"<zona{0}>", alarm.Number ) + alarm.Description + string.Format ( @"</zona{0}>", alarm.Number ) );
							xml.AppendLine ( string.Format ( @"<is_mon_zona{0}>", alarm.Number ) + ( (AlarmZone) alarm ).SurvCameraMode + string.Format ( @"</is_mon_zona{0}>", alarm.Number ) );
						}
					}
					xml.AppendLine ( @"</zone>" );
				}
				xml.Append ( @"</allarmi>" );
				return xml.ToString ( );
			}

			#endregion

			#region Fields

			private readonly List<Alarm> _alarms = new List<Alarm>();

			#endregion

			#region Properties

			internal List<Alarm> Alarms
			{
				get
				{
					return _alarms;
				}
			}

			#endregion
		}

		/// <summary>
		/// Reads and writes exactly like AlarmsNode. Only the grid description differs.
		/// </summary>
		internal class AlarmsOmzNode : AlarmsNode
		{
			internal AlarmsOmzNode ( XmlNode node ) : base ( node )
			{
			}

			internal override string GetDescriptionFromParams ( Alarm alarm )
			{
				if ( alarm is Auxiliary )
				{
					return Lang.genericText_auxiliaryDescFormat ( alarm.Number );
				}
				return Lang.genericText_alarmZoneOmzDescFormat ( alarm.Number );
			}
		}

		/// <summary>
		/// The standard camera list. Gate and staircase-light options are set from the presence of
		/// their elements in the file.
		/// </summary>
		internal class CamerasNode : INodeEntity
		{
			#region Constructors

			internal CamerasNode ( XmlNode node )
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					var camera = new Camera ( child.SelectSingleNode ( @"descrizione" ).InnerText, child.SelectSingleNode ( @"opentel" ).InnerText );
					camera.Brightness = child.SelectSingleNode ( @"luminosita" ).InnerText;
					camera.Contrast = child.SelectSingleNode ( @"contrasto" ).InnerText;
					camera.Color = child.SelectSingleNode ( @"colore" ).InnerText;
					camera.Quality = child.SelectSingleNode ( @"compressione" ).InnerText;
					// Only the presence of these elements is kept as the flag "1". On output the
					// addresses are rebuilt from the camera through its Get...Address methods.
					if ( child.SelectSingleNode ( @"openonluci" ) != null )
					{
						camera.StaircaseLightPresence = @"1";
					}
					if ( child.SelectSingleNode ( @"openserr" ) != null )
					{
						camera.OpenGate = @"1";
					}
					_cameras.Add ( camera );
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Adds a camera named from the count plus one, at the lowest free address from 0 to
			/// 95.
			/// </summary>
			internal void AddCamera ( )
			{
				GetCameras.Add ( new Camera ( Lang.description_camerasFormat ( GetCameras.Count + 1 ), GetCameraFreeNumber ( ) ) );
				return;
			}

			/// <summary>
			/// Returns the lowest address from 0 to 95 that no camera uses, or -1 when all are
			/// taken.
			/// </summary>
			private int GetCameraFreeNumber ( )
			{
				for ( int i = 0; i <= 95; i++ )
				{
					int numToCheck = i;
					if ( !_cameras.Exists ( cm => int.Parse ( cm.Address ) == numToCheck ) )
					{
						return i;
					}
				}

				return -1;
			}

			/// <summary>
			/// A camera address is used only when both the number and the level match, so the same
			/// number can exist on another level.
			/// </summary>
			internal bool CheckIfCameraAddressUsed ( int address, string level )
			{
				return _cameras.Exists ( cm => int.Parse ( cm.Address ) == address && cm.Level == level );
			}

			/// <summary>
			/// Cameras are renumbered telecameraN from their list position. openserr is written
			/// only when the gate flag is "1", and the two light elements only when the
			/// staircase-light flag is "1".
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<videocontrollo>" );
				foreach ( Camera camera in _cameras )
				{
					xml.AppendLine ( string.Format ( @"<telecamera{0}>", _cameras.IndexOf ( camera ) + 1 ) );
					xml.AppendLine ( @"<descrizione>" + camera.Description + @"</descrizione>" );
					xml.AppendLine ( @"<luminosita>" + camera.Brightness + @"</luminosita>" );
					xml.AppendLine ( @"<contrasto>" + camera.Contrast + @"</contrasto>" );
					xml.AppendLine ( @"<colore>" + camera.Color + @"</colore>" );
					xml.AppendLine ( @"<compressione>" + camera.Quality + @"</compressione>" );
					xml.AppendLine ( @"<opentel>" + camera.GetAddress ( ) + @"</opentel>" );
					if ( camera.OpenGate == @"1" )
					{
						xml.AppendLine ( @"<openserr>" + camera.GetOpenGateAddress ( ) + @"</openserr>" );
					}
					if ( camera.StaircaseLightPresence == @"1" )
					{
						xml.AppendLine ( @"<openonluci>" + camera.GetStaircaseLightPresenceOnAddress ( ) + @"</openonluci>" );
						xml.AppendLine ( @"<openoffluci>" + camera.GetStaircaseLightPresenceOffAddress ( ) + @"</openoffluci>" );
					}

					xml.AppendLine ( string.Format ( @"</telecamera{0}>", _cameras.IndexOf ( camera ) + 1 ) );
				}

				xml.Append ( @"</videocontrollo>" );
				return xml.ToString ( );
			}

			#endregion

			#region Fields

			private readonly List<Camera> _cameras = new List<Camera>();

			#endregion

			#region Properties

			internal List<Camera> GetCameras
			{
				get
				{
					return _cameras;
				}
			}

			#endregion
		}

		/// <summary>
		/// Camera pages in the Omz format. Each camera keeps only a description and a url. This
		/// type does not derive from CamerasNode, so the project exposes it through its own
		/// CamerasOmz property.
		/// </summary>
		internal class CamerasOmzNode : INodeEntity
		{
			#region Fields

			internal List<CameraInnerWebPage> Pages = new List<CameraInnerWebPage>();

			#endregion

			#region Constructors

			/// <summary>
			/// Each child is a page, with an optional desc. Elements whose name contains camera become cameras,
			/// with their url as Address.
			/// </summary>
			internal CamerasOmzNode ( XmlNode node )
			{
				// Le pagine
				foreach ( XmlNode child in node.ChildNodes )
				{
					var page = new CameraInnerWebPage ( child.SelectSingleNode ( @"desc" )?.InnerText ?? string.Empty );
					Pages.Add ( page );
					foreach ( XmlNode grandson in child.ChildNodes )
					{
						// I comandi all'interno delle pagine
						if ( grandson.Name.Contains ( @"camera" ) )
						{
							var camera = new OmzCamera ( grandson.SelectSingleNode ( @"descrizione" ).InnerText );
							camera.Address = grandson.SelectSingleNode ( @"url" ).InnerText;
							page.AddCamera ( camera );
						}
					}
				}

				return;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Same page layout as the other Omz sections. Each camera writes its descrizione and
			/// url, numbered cameraN from its list position.
			/// </summary>
			public string Parse ( )
			{
				var xml = new System.Text.StringBuilder ( );
				xml.AppendLine ( @"<videocontrollo>" );
				foreach ( CameraInnerWebPage page in Pages )
				{
					xml.AppendLine ( string.Format ( @"<pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
					if ( page.Description != string.Empty )
					{
						xml.AppendLine ( @"<desc>" + page.Description + @"</desc>" );
					}

					foreach ( OmzCamera omzCamera in page.Items )
					{
						xml.AppendLine ( string.Format ( @"<camera{0}>", page.Items.IndexOf ( omzCamera ) + 1 ) );
						xml.AppendLine ( @"<descrizione>" + omzCamera.Description + @"</descrizione>" );
						xml.AppendLine ( @"<url>" + omzCamera.Address + @"</url>" );
						xml.AppendLine ( string.Format ( @"</camera{0}>", page.Items.IndexOf ( omzCamera ) + 1 ) );
					}

					xml.AppendLine ( string.Format ( @"</pagina{0}>", Pages.IndexOf ( page ) + 1 ) );
				}

				xml.Append ( @"</videocontrollo>" );
				return xml.ToString ( );
			}

			internal void AddPage ( string description )
			{
				Pages.Add ( new CameraInnerWebPage ( description ) );
				return;
			}

			internal void RemovePage ( int index )
			{
				Pages.RemoveAt ( index );
				return;
			}

			/// <summary>
			/// Uses the same null-slot move as ScenariosNode.MovePage: moving from 0 to 2 in A, B,
			/// C, D gives B, C, A, D.
			/// </summary>
			internal void MovePage ( int newIndex, int oldIndex )
			{
				CameraInnerWebPage page = Pages [ oldIndex ];
				Pages [ oldIndex ] = null;
				if ( oldIndex < newIndex )
				{
					Pages.Insert ( newIndex + 1, page );
				}
				else if ( oldIndex > newIndex )
				{
					Pages.Insert ( newIndex, page );
				}

				Pages.Remove ( null );
				return;
			}

			#endregion
		}

		#endregion
	}
}
