/*
 * Edits authentication settings in a property grid: web user and administrator credentials from a
 * UsersNode, the open password from a PasswordOpenNode, and, when one is supplied, the enable flag
 * and password of a SafeCamerasNode. SetData must get its list of nodes before Draw runs. Draw
 * builds the categories with hand-set property Ids, and OnPropertyChanged maps the same Ids back
 * onto the node fields. After it accepts a change, it re-runs the project validity check and
 * reports the modification. CheckValidity reports an empty safe-cameras password through the
 * shared node status, and Draw reads that status back into the property's tag and comment.
 */
using System;
using System.Collections.Generic;
using VisualHint.SmartPropertyGrid;
using System.Drawing;
using VisualHint.SmartPropertyGrid.PropertyFeel;
using System.Windows.Forms;

using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Plugins;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.common.Grids;
using calravia.BTUtils.validation;
using calravia.common.Grids.PropertyGrids;
using Lang = calravia.WSConfig.Configurator.Resources.Languages.Lang;
using Log = calravia.WSConfig.Common.StaticManagers.LogManager;
using GenericRes = calravia.WSConfig.Configurator.Resources.GenericRes;
using BTException = calravia.common.Exceptions.BTException;
using ExceptionManager = calravia.WSConfig.Configurator.StaticManagers.ExceptionManager;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class AuthenticationPropertyGrid : WSPropertyGrid
	{
		/// <summary>
		/// Source and target of the properties with Ids 1 to 4.
		/// </summary>
		private UsersNode _usersNodeValue;
		private PasswordOpenNode _passwordOpenNodeValue;
        /// <summary>
        /// Stays null when no safe-cameras node is supplied. Draw then skips the whole safe-cameras
        /// category, so Ids 7 to 9 do not exist.
        /// </summary>
        private SafeCamerasNode _safeCamerasNode = null;

		internal AuthenticationPropertyGrid(string nodeName, ImageList imageList)
			: base(nodeName, imageList)
		{
			// A single image list, used as the value icons of the enabling list (Id 8).
			ImageListValues = new ImageList[1];
			for (int i = 0; i < ImageListValues.Length; i++)
				ImageListValues[i] = new ImageList();
			FillValuesIcons(GenericRes.disabled, 0, 1);
            FillValuesIcons(GenericRes.enabled, 0, 1);
		}

		public override void SetData(object data)
		{
			try
			{
                // Data must be a List<Object> with at least three entries. A wrong cast or a short
                // list is caught below and rethrown as BTException with unableToSetValueNode.
                _usersNodeValue = ((List<Object>)data)[0] as UsersNode;
                _passwordOpenNodeValue = ((List<Object>)data)[1] as PasswordOpenNode;
                // A null third entry leaves _safeCamerasNode unchanged, which is null on the first
                // call.
                if (((List<Object>)data)[2] != null)
                {
                    _safeCamerasNode = ((List<Object>)data)[2] as SafeCamerasNode;
                }

                // Only the users and open-password nodes are required. The safe-cameras node is
                // optional.
                if (_usersNodeValue == null || _passwordOpenNodeValue == null)
					throw new Exception("nodeValue is null");
			}
			catch (Exception exc)
			{
				Log.LogException(exc, "[AuthenticationPropertyGrid][SetData]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		public override void Draw(String nodeLabel)
		{
			try
			{
				base.Draw(nodeLabel);
				// The root category uses -1. Every property below gets an explicit Id, and
				// OnPropertyChanged and OnDisplayedValuesNeeded switch on those exact numbers, so
				// renumbering here means changing those switches too.
				RootEnum = AppendRootCategory(-1, nodeLabel);
				RootEnum.Property.Comment = Lang.prpGrid_authentication_comment;
				RootEnum.Property.ImageIndex = (int)eImages.root;
				Id = 0;

				PropertyEnumerator authenticationCat = AppendRootCategory(Id, Lang.prpGrid_authentication_webUsers_header);
                authenticationCat.Property.Tag = PropertyStatusTags.OK;
				Id = 1;
				PropertyEnumerator prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_userLogin_title, typeof(String), _usersNodeValue.UserLogin
					, Lang.prpGrid_authentication_userLogin_comment);
                prop.Property.Tag = PropertyStatusTags.OK;
				// Login and password fields share the same ten-position mask and the same
				// description validator.
				prop.Property.Feel = GetRegisteredFeel("maskededit");
				prop.Property.Value.Look = new PropertyMaskedEditLook("aaaaaaaaaa");
				prop.Property.Value.Validator = new BTPropertyValidatorDescription(false, 5, 10);
				Id = 2;
				prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_userPassword_title, typeof(String), _usersNodeValue.UserPassword
					, Lang.prpGrid_authentication_userPassword_comment);
                prop.Property.Tag = PropertyStatusTags.OK;
				prop.Property.Feel = GetRegisteredFeel("maskededit");
				prop.Property.Value.Look = new PropertyMaskedEditLook("aaaaaaaaaa");
				prop.Property.Value.Validator = new BTPropertyValidatorDescription(false, 5, 10);

				// Administrator login and password (Ids 3 and 4) are added only when the
				// "usersF453" entity is not enabled. When they are skipped, cases 3 and 4 in
				// OnPropertyChanged never fire and the stored administrator values stay untouched.
				if (!GenericUtilities.CheckIfEntityEnabled("usersF453"))
				{
					Id = 3;
					prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_adminLogin_title, typeof(String), _usersNodeValue.AdministratorLogin
						, Lang.prpGrid_authentication_adminLogin_comment);
                    prop.Property.Tag = PropertyStatusTags.OK;
					prop.Property.Feel = GetRegisteredFeel("maskededit");
					prop.Property.Value.Look = new PropertyMaskedEditLook("aaaaaaaaaa");
					prop.Property.Value.Validator = new BTPropertyValidatorDescription(false, 5, 10);
					Id = 4;
					prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_adminPassword_title, typeof(String), _usersNodeValue.AdministratorPassword
						, Lang.prpGrid_authentication_adminPassword_comment);
                    prop.Property.Tag = PropertyStatusTags.OK;
					prop.Property.Feel = GetRegisteredFeel("maskededit");
					prop.Property.Value.Look = new PropertyMaskedEditLook("aaaaaaaaaa");
					prop.Property.Value.Validator = new BTPropertyValidatorDescription(false, 5, 10);
				}

				Id = 5;
				// A second top-level category holds the open password.
				authenticationCat = AppendRootCategory(Id, Lang.prpGrid_authentication_automatic_header);
                authenticationCat.Property.Tag = PropertyStatusTags.OK;
				Id = 6;
				prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_openPwd_title, typeof(String), _passwordOpenNodeValue.Open
					, Lang.prpGrid_authentication_openPwd_comment);
                prop.Property.Tag = PropertyStatusTags.OK;
				prop.Property.Feel = GetRegisteredFeel("maskededit");
				// The open password uses a nine-position mask and its own validator instead of the
				// description validator.
				prop.Property.Value.Look = new PropertyMaskedEditLook("999999999");
				prop.Property.Value.Validator = new BTPropertyValidatorOpenPwd();
               
                if (_safeCamerasNode != null)
                {
                    Id = 7;
                    authenticationCat = AppendRootCategory(Id, Lang.prpGrid_authentication_safeCameras_header);
                    authenticationCat.Property.Tag = PropertyStatusTags.OK;
                    Id = 8;
                    // The flag is shown as text: "0" shows disabled and any other value shows
                    // enabled. Its list choices come from OnDisplayedValuesNeeded case 8.
                    prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_safeCameras_enabling_title,
                            typeof(String), _safeCamerasNode.Enabling == "0" ? Lang.genericText_disabled : Lang.genericText_enabled, Lang.prpGrid_authentication_safeCameras_enabling_comment);
                    prop.Property.Tag = PropertyStatusTags.OK;
                    prop.Property.Value.ImageList = ImageListValues[0];
                    prop.Property.Value.ImageSize = new Size(16, 16);
                    prop.Property.Feel = GetRegisteredFeel("list");

                    Id = 9;
                    prop = AppendManagedProperty(authenticationCat, Id, Lang.prpGrid_authentication_safeCameras_password_title, typeof(String), _safeCamerasNode.Password, Lang.prpGrid_authentication_safeCameras_password_comment);
                    // The tag and comment come from the current node status. An error that
                    // CheckValidity stored under Id "9" replaces the normal comment with its
                    // message.
                    PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
                    prop.Property.Tag = PrpTag;
                    prop.Property.Comment = PrpTag.PrpStatus != PropertyStatusTags.OK ? PrpTag.Message : prop.Property.Comment;
                    prop.Property.Feel = GetRegisteredFeel("maskededit");
                    prop.Property.Value.Look = new PropertyMaskedEditLook("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                    // The password field is editable only while the flag is not "0".
                    // OnPropertyChanged case 8 keeps this in step afterwards.
                    EnableProperty(FindProperty(9), _safeCamerasNode.Enabling != "0");
                }
            }
			catch (Exception exc)
			{
				Log.LogException(exc, "[AuthenticationPropertyGrid][Draw]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		#region Events

		protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
		{
			try
			{
				base.OnDisplayedValuesNeeded(e);
				int id = e.PropertyEnum.Property.Id;

				object[] displayedValues;
				// Only the enabling list (Id 8) supplies its own values. Every other Id returns
				// and leaves the values set by the base class.
				switch (id)
				{
                    case 8:
                        // The order is disabled, then enabled. OnPropertyChanged compares the
                        // list's selected index with ModelValue.Disabled against this order.
                        displayedValues = new string[] { Lang.genericText_disabled, Lang.genericText_enabled };
                        break;
					default:
						return;
				}
				e.DisplayedValues = displayedValues;
			}
			catch (BTException exc)
			{
				Log.LogException(exc, "[AuthenticationPropertyGrid][OnDisplayedValuesNeeded]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			try
			{
				base.OnPropertyChanged(e);
				int id = e.PropertyEnum.Property.Id;
				// Values are read as strings. A non-string value gives null.
				string value = e.PropertyEnum.Property.Value.GetValue() as String;

				Boolean bOkToSave = false;
                // An edit equal to PreviousValue changes nothing: no node write, no validity check
                // and no modification report.
                if (value != PreviousValue)
                {
                    switch (id)
                    {
                        case 1:
                            _usersNodeValue.UserLogin = value;
                            bOkToSave = true;
                            break;
                        case 2:
                            _usersNodeValue.UserPassword = value;
                            bOkToSave = true;
                            break;
                        case 3:
                            _usersNodeValue.AdministratorLogin = value;
                            bOkToSave = true;
                            break;
                        case 4:
                            _usersNodeValue.AdministratorPassword = value;
                            bOkToSave = true;
                            break;
                        case 6:
                            _passwordOpenNodeValue.Open = value;
                            bOkToSave = true;
                            break;
                        case 8:  //Enabling
                            // The choice is read from the in-place list's selected index, not from
                            // the text. Disabling clears both the shown and the stored password
                            // and locks the field. Re-enabling shows the stored password again,
                            // which is empty after an earlier disable. For example, enabled with
                            // "abc", then disabled, then enabled again shows "".
                            if (((PropInPlaceList)InPlaceControl).SelectedIndex == (int)ModelValue.Disabled)
                            {
                                _safeCamerasNode.Enabling = "0";
                                this.FindProperty(9).Property.Value.SetValue(string.Empty);
                                _safeCamerasNode.Password = string.Empty;
                                EnableProperty(FindProperty(9), false);
                            }
                            else
                            {
                                _safeCamerasNode.Enabling = "1";
                                this.FindProperty(9).Property.Value.SetValue(_safeCamerasNode.Password);
                                EnableProperty(FindProperty(9), true);
                            }
                            bOkToSave = true;
                            break;
                        case 9: //Password
                            // An empty password is refused only while safe cameras are enabled.
                            // The early return skips the save block, so the stored password and
                            // PreviousValue stay as they were.
                            if (value == String.Empty && _safeCamerasNode.Enabling == "1")
                            {
                                Show();
                                MessageBox.Show(Lang.validator_message_errorEmptyValue, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            _safeCamerasNode.Password = value;
                            bOkToSave = true;
                            break;
                    }
                }
				// Each accepted change updates PreviousValue, re-runs the project validity check,
				// records the changed Id on the selected tree node and marks the project modified.
				if (bOkToSave)
				{
					PreviousValue = value;
                    AppHelper.Controller.CheckProjectValidity(this);
					AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
					AppHelper.GetProject().ReportModifications();
				}
			}
			catch (Exception)
			{
				// Exceptions are handled by ExceptionManager and not rethrown, so a failed edit
				// does not leave the event handler.
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[AuthenticationPropertyGrid][OnPropertyChanged]");
			}
		}

		#endregion

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Reuses the grid's own status object. Full mode clears every entry, and any other
            // mode clears only the dependent ones.
            nodeStatus = this.CurrentNodeStatus;
            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();
            // The empty-password check runs only in Full mode, only with a safe-cameras node and
            // only when Enabling is "1". Because of Trim, a password of spaces counts as empty.
            if (validityCheckMode == ValidityCheckModes.Full && (_safeCamerasNode != null))
            {
                String message;
                if (_safeCamerasNode.Enabling == "1")
                {
                    string temp = _safeCamerasNode.Password;
                    Property property = this.FindProperty(9).Property;
                    if (temp.Trim() == String.Empty)
                    {
                        message = Lang.validator_message_errorEmptyValue;
                        // The error is keyed by the property Id ("9"), which is the key Draw reads
                        // back through GetTagFromStatus.
                        nodeStatus.AddErrorInternal(property.Id.ToString(), message);
                    }
                }
            }	
            // Always returns true. Problems are reported only through nodeStatus.
            return true;
        }
	}
}
