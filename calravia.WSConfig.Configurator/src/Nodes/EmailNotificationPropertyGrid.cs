/*
 * Shows and edits an EmailNode, plus the temperature-diagnostics flag of a TempControlNode, in a
 * property grid. SetData must run before Draw. Draw builds two categories of properties with fixed
 * ids 1–13 and enables fields according to the stored settings. OnDisplayedValuesNeeded supplies
 * the choices for list properties. OnPropertyChanged and OnPropertyButtonClicked write edits back
 * to the nodes by id, cascade to dependent fields, and report project modifications. CheckValidity
 * records per-property errors in CurrentNodeStatus, which Draw later reads to tag and annotate the
 * properties. The ids are shared by every method here, so renumbering a property means changing
 * all of them.
 */
#region Using Directives
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using calravia.common.BTValidator;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.common.Exceptions;
using calravia.Common.Entities.Configurators;

using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Plugins;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

using calravia.WSConfig.Common.StaticManagers;
using VisualHint.SmartPropertyGrid;
#endregion

namespace calravia.WSConfig.Configurator.Nodes
{
	
	/// <summary>
	/// Ids 1–12 map to EmailNode data and id 13 to the TempControlNode. Id 0 is used for both
	/// category headers. The inherited Id and PrpTag fields are overwritten for each property as
	/// Draw appends it.
	/// </summary>
	internal class EmailNotificationPropertyGrid : WSPropertyGrid
	{
		#region Private Fields

		/// <summary>
		/// Set by SetData. Because SetData uses "as", data of another type leaves this null, and
		/// Draw then fails inside its try and throws the unableToDrawView BTException.
		/// </summary>
		private EmailNode _nodeValue;
        /// <summary>
        /// Supplied at construction. Draw reads its TemperatureControlDiagnostics flag, and
        /// OnPropertyChanged writes it in cases 1 and 13.
        /// </summary>
        private readonly TempControlNode _tempControlNode;
		
		#endregion

		#region Constructors

		internal EmailNotificationPropertyGrid(string nodeName, ImageList imageList, TempControlNode tempControlNode) : base(nodeName, imageList)
		{
			// A single image list is shared by the list properties 1, 10, 11 and 13.
			ImageListValues = new ImageList[1];

            _tempControlNode = tempControlNode;

			for (int index = 0; index < ImageListValues.Length; index++) {
				ImageListValues[index] = new ImageList();
			}

			// The disabled icon is added before the enabled one, the same order in which
			// OnDisplayedValuesNeeded lists the disabled/off choice ahead of enabled/on.
			FillValuesIcons(Resources.GenericRes.disabled, 0, 1);
			FillValuesIcons(Resources.GenericRes.enabled, 0, 1);
		}
		#endregion

		#region Public Methods

		public override void SetData(object data)
		{
			try {
				// A non-EmailNode argument yields null here instead of throwing, so the catch
				// handles only other failures.
				_nodeValue = data as EmailNode;
			}
			catch (Exception ex) {
				LogManager.LogException(ex, "[EmailNotificationPropertyGrid][SetData]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		public override void Draw(string nodeLabel)
		{
			try {
				base.Draw(nodeLabel);

				//root enum
				RootEnum = base.AppendRootCategory(-1, nodeLabel);
				RootEnum.Property.Comment = Lang.prpGrid_emailNotification_comment;
				RootEnum.Property.ImageIndex = (int)eImages.root;

				// The category header takes id 0, which is reused for the second header further
				// down.
				Id = 0;
				PropertyEnumerator rootValueEnum = base.AppendRootCategory(Id, Lang.prpGrid_emailNotification_ethernetEnabling_header);
				rootValueEnum.Property.Tag = PropertyStatusTags.OK;

				Id = 1;
				// Enabling "0" is shown as disabled; any other text, for example "1", is shown as
				// enabled.
				PropertyEnumerator valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_enabling_title, typeof(String), _nodeValue.Enabling == "0" ? Lang.genericText_disabled : Lang.genericText_enabled, Lang.prpGrid_emailNotification_enabling_comment);
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Value.ImageSize = new Size(16, 16);
				valueEnum.Property.Value.ImageList = ImageListValues[0];

				valueEnum.Property.Feel = base.GetRegisteredFeel("list");

				Id = 2;
				valueEnum = AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_accountDescription_title, typeof(string), _nodeValue.Notification.AccountDescription, Lang.prpGrid_emailNotification_accountDescription_comment);
				// The tag comes from CurrentNodeStatus for this id, so an error recorded by
				// CheckValidity for property 2 appears here. When the tag is not OK, the next line
				// replaces the help comment with the error message.
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;

				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				valueEnum.Property.Feel = base.GetRegisteredFeel("edit");
				valueEnum.Property.Value.Validator = new BTPropertyValidatorDescription(false, 1, 15);

				Id = 3;
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_adressersEmail_title, typeof(String), _nodeValue.AdressersEmail, Lang.prpGrid_emailNotification_adressersEmail_comment);
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;
				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				valueEnum.Property.Feel = base.GetRegisteredFeel("edit");
				// Passing false means a blank address is rejected while editing, in addition to
				// the full check in CheckValidity.
				valueEnum.Property.Value.Validator = new BTPropertyValidatorEmail(false);

				Id = 4;
				valueEnum = AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_sendersEmail_title, typeof(string), _nodeValue.Notification.SendersEmail, Lang.prpGrid_emailNotification_sendersEmail_comment);
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;
				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				valueEnum.Property.Feel = base.GetRegisteredFeel("edit");
				valueEnum.Property.Value.Validator = new BTPropertyValidatorEmail(false);

				Id = 5;
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_smtpServer_title, typeof(String), _nodeValue.Notification.SMTPServerAddress, Lang.prpGrid_emailNotification_smtpServer_comment);
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;
				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				// The SMTP address is edited through the server address dialog in
				// OnPropertyButtonClicked case 5, so no validator is attached to it.
				valueEnum.Property.Feel = base.GetRegisteredFeel("button");

				Id = 6;
				// The stored authentication type is converted to its display text.
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_authenticationType_title, typeof(String), _nodeValue.FromXmlAuthenticationType(), Lang.prpGrid_emailNotification_authenticationType_comment);
				// Ids 6, 9, 10, 11, 12 and 13 receive a fixed OK tag instead of a tag read from
				// CurrentNodeStatus.
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Value.ImageSize = new Size(16, 16);
				valueEnum.Property.Feel = base.GetRegisteredFeel("list");

				Id = 7;
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_user_title, typeof(string), _nodeValue.Notification.User, Lang.prpGrid_emailNotification_user_comment);
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;
				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				valueEnum.Property.Feel = base.GetRegisteredFeel("edit");
				valueEnum.Property.Value.Validator = new BTPropertyValidatorDescription(false, 1, 40);

				Id = 8;
				valueEnum = AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_password_title, typeof(string), _nodeValue.Notification.Password, Lang.prpGrid_emailNotification_password_comment);
				PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
				valueEnum.Property.Tag = PrpTag;
				valueEnum.Property.Comment = (PrpTag.PrpStatus != PropertyStatusTags.OK) ? PrpTag.Message : valueEnum.Property.Comment;
				valueEnum.Property.Feel = base.GetRegisteredFeel("maskededit");
				// The mask has twenty positions, which bounds how much of the password can be
				// typed.
				valueEnum.Property.Value.Look = new PropertyMaskedEditLook("CCCCCCCCCCCCCCCCCCCC", ' ');

				Id = 9;
				valueEnum = AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_port_title, typeof(string), _nodeValue.Notification.Port, Lang.prpGrid_emailNotification_port_comment);
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Feel = base.GetRegisteredFeel("maskededit");
				// The five-position mask bounds the port entry to five characters.
				valueEnum.Property.Value.Look = new PropertyMaskedEditLook("99999", ' ');

				Id = 10;
				// Only EnablingStates.Off is shown as off; every other state is shown as on.
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_tls_title, typeof(string), _nodeValue.Notification.Tls == EmailNotification.EnablingStates.Off ? Lang.genericText_off : Lang.genericText_on, Lang.prpGrid_emailNotification_tls_comment);
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Value.ImageSize = new Size(16, 16);
				valueEnum.Property.Value.ImageList = ImageListValues[0];

				valueEnum.Property.Feel = base.GetRegisteredFeel("list");

				Id = 11;
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_startTls_title, typeof(String), _nodeValue.Notification.StartTls == EmailNotification.EnablingStates.Off ? Lang.genericText_off : Lang.genericText_on, Lang.prpGrid_emailNotification_startTls_comment);
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Value.ImageSize = new Size(16, 16);
				valueEnum.Property.Value.ImageList = ImageListValues[0];

				valueEnum.Property.Feel = base.GetRegisteredFeel("list");

				Id = 12;
				valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_tlsTrustFile_title, typeof(String), _nodeValue.Notification.TlsTrustFile, Lang.prpGrid_emailNotification_tlsTrustFile_comment);
				valueEnum.Property.Tag = PropertyStatusTags.OK;
				valueEnum.Property.Feel = base.GetRegisteredFeel("button");

                // The second category reuses id 0 for its header and holds only property 13.
                Id = 0;
				rootValueEnum = base.AppendRootCategory(Id, Lang.prpGrid_emailNotification_temperatureDiagnostics_header);
				rootValueEnum.Property.Tag = PropertyStatusTags.OK;

		        Id = 13;
                // Reuses the enabling title and comment. A flag value of "0" shows off, and
                // anything else shows on.
                valueEnum = base.AppendManagedProperty(rootValueEnum, Id, Lang.prpGrid_emailNotification_enabling_title, typeof(String), (_tempControlNode.TemperatureControlDiagnostics == "0") ? Lang.genericText_off : Lang.genericText_on, Lang.prpGrid_emailNotification_enabling_comment);
                valueEnum.Property.Tag = PropertyStatusTags.OK;
                valueEnum.Property.Value.ImageSize = new Size(16, 16);
                valueEnum.Property.Value.ImageList = ImageListValues[0];

                valueEnum.Property.Feel = base.GetRegisteredFeel("list");
               
                // Every field from 2 to 12 follows the master switch. Id 1 and id 13 stay editable
                // so they can be changed while email is off.
                for (int i = 2; i <= 12; i++)
                    EnableProperty(FindProperty(i), _nodeValue.Enabling != "0");

                // With email on, the choice is narrowed further: user and password depend on the
                // authentication type, and StartTLS and the trust file depend on TLS. With email
                // off, they stay disabled from the loop above.
                if (_nodeValue.Enabling != "0")
                {
                    //AUTHENTICATION TYPE,USER, PASSWORD
                    EnableProperty(FindProperty(7), _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication);
                    EnableProperty(FindProperty(8), _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication);
                    //TLS,START TLS,TRUST FILE
                    EnableProperty(FindProperty(11), _nodeValue.Notification.Tls != EmailNotification.EnablingStates.Off);
                    EnableProperty(FindProperty(12), _nodeValue.Notification.Tls != EmailNotification.EnablingStates.Off);
                }				

			}
			catch (Exception ex) {
				LogManager.LogException(ex, "[EmailNotificationPropertyGrid][Draw]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
		{
			try {
				base.OnDisplayedValuesNeeded(e);

				// Only ids that have a case get a list. Any other id returns before
				// DisplayedValues is assigned.
				int id = e.PropertyEnum.Property.Id;
				String[] elements;

				switch(id) {
                    case 1:
                        // Position 0 is disabled, so OnPropertyChanged stores Enabling as "0" for
                        // it and "1" for enabled.
                        elements = new [] { Lang.genericText_disabled, Lang.genericText_enabled };
						break;
                    
                    case 6://AUTENTICATION TYPE
                        // There are five entries, and the selected position is what case 6 of
                        // OnPropertyChanged hands to ToXmlAuthenticationType.
                        elements = new[] { Lang.prpGrid_emailNotification_authenticationType_list_indexM1, Lang.prpGrid_emailNotification_authenticationType_list_index0, Lang.prpGrid_emailNotification_authenticationType_list_index1, Lang.prpGrid_emailNotification_authenticationType_list_index2, Lang.prpGrid_emailNotification_authenticationType_list_index3 };
                        break;
                    case 10://TLS
                    case 13://DIAG TEMPERATURE
                    case 11://START TLS
                        // Off comes first, so SelectedIndex 0 means Off for TLS and StartTLS and
                        // is stored as "0" for the diagnostics flag.
                        elements = new[] { Lang.genericText_off, Lang.genericText_on };
                        break;

					default:
						return;
				}

				e.DisplayedValues = elements;
			}
			catch (BTException ex) {
				LogManager.LogException(ex, "[ClockPropertyGrid][OnDisplayedValuesNeeded]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			try {
				base.OnPropertyChanged(e);

				int id = e.PropertyEnum.Property.Id;
				// This is the displayed text. List properties therefore read SelectedIndex from
				// the in-place list control, not this string.
				string value = e.PropertyEnum.Property.Value.GetValue() as string;
				bool isChanged = false;

				// Nothing is stored or reported when the text equals the one before this edit. For
				// list fields this compares display texts.
				if (value == PreviousValue)
					return;

				switch(id) {
                    case 1://ENABLING SPEDIZIONE MAIL
                        // The selected index is stored as text: "0" for disabled, "1" for enabled.
                        _nodeValue.Enabling = ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
					    // Turning email off also stores "0" for temperature diagnostics and, when
					    // an AnswerService exists, for its EmailSentEthernet flag.
					    if (_nodeValue.Enabling == "0")
					    {
					        _tempControlNode.TemperatureControlDiagnostics = "0";
                            if (AppHelper.GetProject().AnswerService != null)
                                AppHelper.GetProject().AnswerService.EmailSentEthernet = "0";
					    }
						isChanged = true;
						break;
                    case 2://ACCOUNT DESCRIPTION
						_nodeValue.Notification.AccountDescription = value;
						isChanged = true;
						break;
                    case 3://INDIRIZZO MAIL DEL DESTINATARIO
						_nodeValue.AdressersEmail = value;
						isChanged = true;
						break;
                    case 4://INRIZZO MAIL DEL MITTENTE
						_nodeValue.Notification.SendersEmail = value;
						isChanged = true;
						break;
                    case 5://SMTP SERVER ADRESS
						_nodeValue.Notification.SMTPServerAddress = value;
						isChanged = true;
						break;
					case 6://AUTHENTICATION TYPE
						// The selected index goes to ToXmlAuthenticationType, so it must follow
						// the five-entry list order (None, then the four types).
						_nodeValue.ToXmlAuthenticationType(((PropInPlaceList)InPlaceControl).SelectedIndex);

						// User and password are re-enabled only for an authenticating type. For
						// NoAuthentication, their displayed values are also cleared.
						EnableProperty(FindProperty(7), _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication);
						EnableProperty(FindProperty(8), _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication);
						if (_nodeValue.Notification.AuthenticationType == EmailNotification.AuthenticationTypes.NoAuthentication) {
							FindProperty(7).Property.Value.SetValue(string.Empty);
                            FindProperty(8).Property.Value.SetValue(string.Empty);
						}

						isChanged = true;
						break;
					case 7://USER
						// While authentication is required, an empty user is refused with a
						// message box. The return skips isChanged, so neither the model nor
						// PreviousValue changes.
						if (value == string.Empty && _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication) {
							Show();
							MessageBox.Show (Lang.validator_message_errorEmptyValue, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);	
							return;
						}

						_nodeValue.Notification.User = value;
						isChanged = true;
						break;
					case 8://PASSWORD
						// The same rule applies to the password: it may be empty only under
						// NoAuthentication.
						if (value == string.Empty && _nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication) {
							Show();
							MessageBox.Show (Lang.validator_message_errorEmptyValue, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);	
							return;
						}

						_nodeValue.Notification.Password = value;
						isChanged = true;
						break;
					case 9://PORT
						_nodeValue.Notification.Port = value;
						isChanged = true;
						break;
					case 10://TLS
                        // Index 0 stores Off; any other index stores On.
                        _nodeValue.Notification.Tls = ((PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? EmailNotification.EnablingStates.Off : EmailNotification.EnablingStates.On;

						EnableProperty(FindProperty(11), _nodeValue.Notification.Tls != EmailNotification.EnablingStates.Off);
						EnableProperty(FindProperty(12), _nodeValue.Notification.Tls != EmailNotification.EnablingStates.Off);
						// Switching TLS off forces StartTLS off and clears the trust file in the
						// model. It also clears the EmailFiles folder with the OlderThanSevenDays
						// option and resets the displayed values of properties 11 and 12.
						if (_nodeValue.Notification.Tls == EmailNotification.EnablingStates.Off) {
                            _nodeValue.Notification.StartTls = EmailNotification.EnablingStates.Off;
                            _nodeValue.Notification.TlsTrustFile = string.Empty;

							AppFolderManager.ClearFolder(FolderTypes.EmailFiles, calravia.common.utils.BTUtil.DeleteOptions.OlderThanSevenDays);
                            FindProperty(11).Property.Value.SetValue(Lang.genericText_off);
                            FindProperty(12).Property.Value.SetValue(string.Empty);
						}
						isChanged = true;
						break;
					case 11://START TLS
						_nodeValue.Notification.StartTls = ((PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? EmailNotification.EnablingStates.Off : EmailNotification.EnablingStates.On;
						isChanged = true;
						break;
					case 12://TLS TRUST FILE
						_nodeValue.Notification.TlsTrustFile = value;
						isChanged = true;
						break;
                    case 13://TEMPERATURE CONTROL DIAGNOSTICS
                        // The diagnostics flag is stored as "0" or "1". Setting it to "1" also
                        // sets the project's Email.Enabling to "1".
                        _tempControlNode.TemperatureControlDiagnostics = ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
                        if (_tempControlNode.TemperatureControlDiagnostics == "1")
                        {
                            AppHelper.GetProject().Email.Enabling = "1";
                        }
                        isChanged = true;
                        break;
                    }

				// Only after a stored change: revalidate, record which property changed, and mark
				// the project modified.
				if (isChanged) {
					// Remembering the stored text makes the early return above ignore a repeat of
					// the same value.
					PreviousValue = value;
					AppHelper.Controller.CheckProjectValidity(this);
					AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
					AppHelper.GetProject().ReportModifications();
				}
			}
			catch (Exception) {
				// Any failure is passed to ExceptionManager with the change error code instead of
				// being rethrown.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[EmailNotificationPropertyGrid][OnPropertyChanged]");
			}
		}

		protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
		{
			try {
				base.OnPropertyButtonClicked(e);

				int id = e.PropertyEnum.Property.Id;

				switch (id) {
					case 5: 
						string serverAddressValue = _nodeValue.Notification.SMTPServerAddress;
						// The dialog opens in IP mode when IsIPAddress accepts the current text,
						// and in Name mode otherwise, for example for a host name.
						ServerAddressValue currentAddress = ServerAddressValue.IsIPAddress(serverAddressValue) ? new ServerAddressValue(ServerAddressValue.ServerAddressModes.IP, serverAddressValue) : new ServerAddressValue(ServerAddressValue.ServerAddressModes.Name, serverAddressValue);
						
						ServerAddressForm serverAddressForm = new ServerAddressForm(currentAddress);
						serverAddressForm.ShowDialog();
						

						// Nothing is stored if the dialog is cancelled, returns the address
						// already stored, or returns null.
						if (serverAddressForm.DialogResult == DialogResult.Cancel)
							return;

						if (serverAddressForm.GetServerAddressValue.Value == serverAddressValue)
							return;
						if (serverAddressForm.GetServerAddressValue.Value == null)
							return;

						_nodeValue.Notification.SMTPServerAddress = serverAddressForm.GetServerAddressValue.Value;

						e.PropertyEnum.Property.Value.SetValue(serverAddressForm.GetServerAddressValue.Value);
						// The grid is told that the value changed. This path then revalidates the
						// project and reports the modification itself.
						e.PropertyChanged = true;

						AppHelper.Controller.CheckProjectValidity(this);
						AppHelper.GetProject().ReportModifications();
						break;
					case 12:
						SelectFileForm openDlg = new SelectFileForm(_nodeValue.Notification.TlsTrustFile);
						openDlg.ShowDialog();
						

						if (openDlg.DialogResult == DialogResult.Cancel)
							return;

						// The chosen name is stored even when it is empty. An empty name clears
						// the EmailFiles folder, an existing file is transferred to the vault, and
						// a name that does not exist is stored without a transfer.
						_nodeValue.Notification.TlsTrustFile = openDlg.FileName;
						if (openDlg.FileName == string.Empty)
							AppFolderManager.ClearFolder(FolderTypes.EmailFiles, calravia.common.utils.BTUtil.DeleteOptions.OlderThanSevenDays);
						else if (File.Exists(openDlg.FileName)) {
							AppHelper.EmailManager.TransferFileToVault(openDlg.FileName);
						}

						e.PropertyEnum.Property.Value.SetValue(_nodeValue.Notification.TlsTrustFile);
						e.PropertyChanged = true;

						AppHelper.GetProject().ReportModifications();
						break;
				}
			}
			catch {
				// After any failure, the error is reported and the selected node is redrawn.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[OpenBlockPropertyGrid][OnPropertyButtonClicked]");
				AppHelper.TreeManager.SelectedNode.DrawNode();
			}
		}

		public override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
		{
			// Status entries start from CurrentNodeStatus. Full mode resets all entries, and any
			// other mode resets only the dependent ones and adds no new errors.
			nodeStatus = CurrentNodeStatus;

			if (validityCheckMode == ValidityCheckModes.Full)
				nodeStatus.ResetAll();
			else
				nodeStatus.ResetDependent();

			// Field checks run only in Full mode and only when Enabling is exactly "1", whereas
			// Draw treats any value other than "0" as enabled.
			if (validityCheckMode == ValidityCheckModes.Full && _nodeValue.Enabling == "1") {
				string value, message;
				Property prp;

				//CheckAccountDescription
				value = _nodeValue.Notification.AccountDescription;
				prp = FindProperty(2).Property;
				// Errors are keyed by the property id as text. The description must pass
				// CheckGenericDescription and must not be blank after trimming.
				if (!Validator.CheckGenericDescription(value) || value.Trim() == string.Empty) {
					message = Lang.validator_message_errorDescription;
					nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
				}

				//Check ADDRESSERSEMAIL
				value = _nodeValue.AdressersEmail;
				prp = FindProperty(3).Property;
				// The recipient and the sender addresses are both checked with
				// Validator.CheckEmail and share one error message.
				if (!Validator.CheckEmail(value)) {
					message = Lang.validator_message_errorEmail;
					nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
				}
				//Check SENDERSEMAIL
				value = _nodeValue.Notification.SendersEmail;
				prp = FindProperty(4).Property;
				if (!Validator.CheckEmail(value)) {
					message = Lang.validator_message_errorEmail;
					nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
				}
				//Check SMTP SERVER ADDRESS
				value = _nodeValue.Notification.SMTPServerAddress;
				prp = FindProperty(5).Property;
				// The SMTP address fails when it is empty or longer than 255 characters. A
				// 256-character address gets the empty-value message.
				if(value == string.Empty || value.Length > 255) {
					message = Lang.validator_message_errorEmptyValue;
					nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
				}

				//Check USER
				if (_nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication) {
					value = _nodeValue.Notification.User;
					prp = FindProperty(7).Property;
					if (!Validator.CheckGenericDescription(value) || value.Trim() == string.Empty) {
						message = Lang.validator_message_errorEmptyValue;
						nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
					}
				}
				//Check PASSWORD
				if (_nodeValue.Notification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication) {
					value = _nodeValue.Notification.Password;
					prp = FindProperty(8).Property;
					if (value.Trim() == string.Empty) {
						message = Lang.validator_message_errorEmptyValue;
						nodeStatus.AddErrorInternal(prp.Id.ToString(), message);
					}
				}
			}

			// Always returns true; problems are reported only through the entries added to
			// nodeStatus.
			return true;
		}
		#endregion
	}
}
