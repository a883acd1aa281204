/*
 * Builds the property grid for the project's camera list, with one subcategory per camera and nine
 * rows under it: description, address, brightness, contrast, colour, quality, staircase light,
 * open gate and level. A row id is the camera's index plus one power-of-two field constant.
 * OnPropertyChanged and GetSelectedItemIndex mask an id against those constants to find both the
 * field and the camera index. SetData must come before Draw, and Draw before any edits. Each
 * accepted edit is written straight into the camera object, marks the project modified and records
 * the changed id on the selected tree node.
 */
using System;
using calravia.WSConfig.Configurator.Plugins;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.common.utils;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class WebPagesCamerasPropertyGrid : WSPropertyGrid
	{
		private WSConfigProject.CamerasNode _nodeValue;
		/// <summary>
		/// Holds the field constants in the same order as the rows. GetSelectedItemIndex walks this
		/// list to strip the field bit from a row id.
		/// </summary>
		private readonly List<int> _bitArray = new List<int>();
		/// <summary>
		/// Every field constant is a single bit at 128 or above, so the low 7 bits carry the camera
		/// index. Decoding stays unambiguous while there are fewer than 128 cameras. For example,
		/// camera 2's address row has id 2 + 256 = 258, and 258 &amp; 256 matches, giving index 2.
		/// </summary>
		internal const int BitDescription = 128;
		internal const int BitAddress = 256;
		internal const int BitBrightness = 512;
		internal const int BitContrast = 1024;
		internal const int BitColor = 2048;
		internal const int BitQuality = 4096;
		internal const int BitStaircaseLight = 8192;
		internal const int BitOpenGate = 16384;
		internal const int BitLevel = 32768;

		public WebPagesCamerasPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
		{
			ImageListValues = new ImageList[1];
			for (var i = 0; i < ImageListValues.Length; i++)
			{
				ImageListValues[i] = new ImageList();
			}
			// Both calls fill image list 0, which the staircase-light and open-gate rows use for
			// their list values.
			FillValuesIcons(GenericRes.disabled, 0, 1);
			FillValuesIcons(GenericRes.enabled, 0, 1);

			_bitArray.Add(BitDescription);
			_bitArray.Add(BitAddress);
			_bitArray.Add(BitBrightness);
			_bitArray.Add(BitContrast);
			_bitArray.Add(BitColor);
			_bitArray.Add(BitQuality);
			_bitArray.Add(BitStaircaseLight);
			_bitArray.Add(BitOpenGate);
			_bitArray.Add(BitLevel);
		}

		public override void SetData(object data)
		{
			try
			{
				// The as cast yields null for any other type and does not throw. Draw then fails
				// on the null reference inside its own try and raises unableToDrawView.
				_nodeValue = data as WSConfigProject.CamerasNode;
			}
			catch (Exception exception)
			{
				LogManager.LogException(exception, "[WebPagesCamerasPropertyGrid][SetData]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		public override void Draw(string nodeLabel)
		{
			try
			{
				base.Draw(nodeLabel);

				// The assignment sets Id to -1 for the root. Each camera increments it first, so
				// cameras get ids 0, 1, 2 and so on, while the header shows Id + 1 as a 1-based
				// number.
				RootEnum = AppendRootCategory(Id = -1, nodeLabel);
				RootEnum.Property.Comment = string.Empty;
				RootEnum.Property.ImageIndex = 0;

				foreach (var camera in _nodeValue.GetCameras)
				{
					Id++;
					var parentEnum = AppendSubCategory(RootEnum, Id,
						string.Format(Lang.prpGrid_cameras_header, Id + 1));
					parentEnum.Property.Tag = PropertyStatusTags.OK;
					parentEnum.Property.ImageIndex = 1;

					// Child ids combine the camera index with the field bit. For camera 0 the ids
					// are 128, 256, 512 and so on up to 32768.
					int propertyId = Id + BitDescription;
					var childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_description_title,
						typeof(string),
						camera.Description,
						Lang.prpGrid_cameras_description_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("maskededit");
					childEnum.Property.Value.Look = new VisualHint.SmartPropertyGrid.PropertyMaskedEditLook(
						"CCCCCCCCCCCCCCC", ' ');
					childEnum.Property.Value.Validator = new BTPropertyValidatorDescription(false);

					propertyId = Id + BitAddress;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_address_title,
						typeof(string),
						camera.Address,
						Lang.prpGrid_cameras_address_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("maskededit");
					// A two-digit mask, with the address validator limiting the value to the range
					// 0 to 95.
					childEnum.Property.Value.Look = new VisualHint.SmartPropertyGrid.PropertyMaskedEditLook("99", ' ');
					childEnum.Property.Value.Validator = new BTPropertyValidatorAddress(childEnum, 0, 95);

					propertyId = Id + BitBrightness;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_brightness_title, typeof(int),
						BTUtil.RoundValue(camera.Brightness, 10),
						Lang.prpGrid_cameras_brightness_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("trackbar");
					childEnum.Property.Value.Validator =
						new VisualHint.SmartPropertyGrid.PropertyValidatorMinMax(childEnum, 0, 100);

					propertyId = Id + BitContrast;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_contrast_title, typeof(int),
						BTUtil.RoundValue(camera.Contrast, 10),
						Lang.prpGrid_cameras_contrast_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("trackbar");
					childEnum.Property.Value.Validator =
						new VisualHint.SmartPropertyGrid.PropertyValidatorMinMax(childEnum, 0, 100);

					propertyId = Id + BitColor; childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_color_title, typeof(int),
						BTUtil.RoundValue(camera.Color, 10),
						Lang.prpGrid_cameras_color_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("trackbar");
					childEnum.Property.Value.Validator =
						new VisualHint.SmartPropertyGrid.PropertyValidatorMinMax(childEnum, 0, 100);

					propertyId = Id + BitQuality;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_quality_title, typeof(int),
						BTUtil.RoundValue(camera.Quality, 10),
						Lang.prpGrid_cameras_quality_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Feel = GetRegisteredFeel("trackbar");
					childEnum.Property.Value.Validator =
						new VisualHint.SmartPropertyGrid.PropertyValidatorMinMax(childEnum, 0, 100);

					propertyId = Id + BitStaircaseLight;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_staircaseLight_title,
						typeof(string),
						camera.StaircaseLightPresence == "0" ? Lang.genericText_no : Lang.genericText_yes,
						Lang.prpGrid_cameras_staircaseLight_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Value.ImageList = ImageListValues[0];
					childEnum.Property.Value.ImageSize = new Size(16, 16);
					childEnum.Property.Feel = GetRegisteredFeel("list");

					propertyId = Id + BitOpenGate;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_openGate_title, typeof(string),
						camera.OpenGate == "0" ? Lang.genericText_no : Lang.genericText_yes,
						Lang.prpGrid_cameras_openGate_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Value.ImageList = ImageListValues[0];
					childEnum.Property.Value.ImageSize = new Size(16, 16);
					childEnum.Property.Feel = GetRegisteredFeel("list");

					propertyId = Id + BitLevel;
					childEnum = AppendManagedProperty(parentEnum, propertyId,
						Lang.prpGrid_cameras_level_title, typeof(string),
						camera.Level == ""
							? Lang.genericText_privateRiser
							: Lang.genericText_publicRiser,
						Lang.prpGrid_cameras_level_comment);
					childEnum.Property.Tag = PropertyStatusTags.OK;
					childEnum.Property.Value.ImageSize = new Size(16, 16);
					childEnum.Property.Feel = GetRegisteredFeel("list");
				}
			}
			catch (Exception exception)
			{
				LogManager.LogException(exception, "[WebPagesCamerasPropertyGrid][Draw]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnDisplayedValuesNeeded(VisualHint.SmartPropertyGrid.DisplayedValuesNeededEventArgs e)
		{
			try
			{
				// Supplies the choices for the three list rows. Their order matters, because
				// OnPropertyChanged stores the selected index, not the displayed text.
				base.OnDisplayedValuesNeeded(e);
				var propertyId = e.PropertyEnum.Property.Id;

				if ((propertyId & BitStaircaseLight) == BitStaircaseLight)
				{
					e.DisplayedValues = new object[]
					{
						Lang.genericText_no,
						Lang.genericText_yes
					};
				}
				else if ((propertyId & BitOpenGate) == BitOpenGate)
				{
					e.DisplayedValues = new object[]
					{
						Lang.genericText_no,
						Lang.genericText_yes
					};
				}
				else if ((propertyId & BitLevel) == BitLevel)
				{
					// Public comes first here, so index 0 maps to level "2" and index 1 to an
					// empty level, matching how Draw displays them.
					e.DisplayedValues = new object[]
					{
						Lang.genericText_publicRiser,
						Lang.genericText_privateRiser
					};
				}
			}
			catch (BTException exception)
			{
				LogManager.LogException(exception, "[WebPagesCamerasPropertyGrid][OnDisplayedValuesNeeded]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
		{
			try
			{
				base.OnPropertyChanged(e);

				var propertyId = e.PropertyEnum.Property.Id;
				var newValue = e.PropertyEnum.Property.Value.GetValue().ToString();
				var setModified = false;
				var redrawNode = false;

				// An edit that leaves the text equal to PreviousValue changes nothing and reports
				// nothing.
				if (newValue != PreviousValue)
				{
					if ((PropertyStatusTags)e.PropertyEnum.Property.Tag == PropertyStatusTags.Node)
					{
						redrawNode = true;
					}

					// The checks are separate ifs, but each row id carries exactly one field bit,
					// so only one branch runs.
					if ((propertyId & BitDescription) == BitDescription)
					{
						var modId = propertyId - BitDescription;
						_nodeValue.GetCameras[modId].Description = newValue;
						setModified = true;
					}

					if ((propertyId & BitAddress) == BitAddress)
					{
						var modId = propertyId - BitAddress;
						// The check runs before anything is stored. On a clash the row's own
						// value is restored and the method returns, so the project does not
						// change. int.Parse ignores surrounding spaces, but an all-blank address
						// throws, and the catch at the end handles it.
						if (_nodeValue.CheckIfCameraAddressUsed(int.Parse(newValue), _nodeValue.GetCameras[modId].Level))
						{
							Show();
							MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed,
												AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK,
												MessageBoxIcon.Error);
							e.PropertyEnum.Property.Value.SetValue(PreviousValue);
							return;
						}
						// Spaces are trimmed and the value is padded to two digits, so "5 " is
						// stored and displayed as "05".
						_nodeValue.GetCameras[modId].Address = newValue.Trim().PadLeft(2, '0');
						e.PropertyEnum.Property.Value.SetValue(newValue.Trim().PadLeft(2, '0'));
						setModified = true;
					}

					if ((propertyId & BitBrightness) == BitBrightness)
					{
						var modId = propertyId - BitBrightness;
						_nodeValue.GetCameras[modId].Brightness = newValue;
						setModified = true;
					}

					if ((propertyId & BitContrast) == BitContrast)
					{
						var modId = propertyId - BitContrast;
						_nodeValue.GetCameras[modId].Contrast = newValue;
						setModified = true;
					}

					if ((propertyId & BitColor) == BitColor)
					{
						var modId = propertyId - BitColor;
						_nodeValue.GetCameras[modId].Color = newValue;
						setModified = true;
					}

					if ((propertyId & BitQuality) == BitQuality)
					{
						var modId = propertyId - BitQuality;
						_nodeValue.GetCameras[modId].Quality = newValue;
						setModified = true;
					}

					if ((propertyId & BitStaircaseLight) == BitStaircaseLight)
					{
						var modId = propertyId - BitStaircaseLight;
						_nodeValue.GetCameras[modId].StaircaseLightPresence =
							((VisualHint.SmartPropertyGrid.PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
						setModified = true;
					}

					if ((propertyId & BitOpenGate) == BitOpenGate)
					{
						var modId = propertyId - BitOpenGate;
						_nodeValue.GetCameras[modId].OpenGate =
							((VisualHint.SmartPropertyGrid.PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
						setModified = true;
					}

					if ((propertyId & BitLevel) == BitLevel)
					{
						var modId = propertyId - BitLevel;
						// The camera's current address is checked against the level being chosen.
						// Index 0 maps to "2" and index 1 to an empty level, so a switch that
						// would clash with another camera is rejected and the previous value is
						// restored.
						if (_nodeValue.CheckIfCameraAddressUsed(int.Parse(_nodeValue.GetCameras[modId].Address),
							((VisualHint.SmartPropertyGrid.PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? "2" : ""))
						{
							Show();
							MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed,
												AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK,
												MessageBoxIcon.Error);
							e.PropertyEnum.Property.Value.SetValue(PreviousValue);
							return;
						}
						_nodeValue.GetCameras[modId].Level =
							((VisualHint.SmartPropertyGrid.PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? "2" : "";
						setModified = true;
					}
				}

				if (setModified)
				{
					// PreviousValue only advances after an accepted change. The early returns
					// above leave it as it was.
					PreviousValue = newValue;
					AppHelper.TreeManager.SelectedNode.ChangedPropertyId = propertyId;
					AppHelper.GetProject().ReportModifications();

					// The tree node is redrawn only for rows tagged PropertyStatusTags.Node, and only while the
					// grid has focus.
					if (redrawNode)
					{
						if (GridContainsFocus)
						{
							AppHelper.TreeManager.SelectedNode.DrawNode();
						}
					}
				}
			}
			catch (Exception)
			{
				// Every failure, including a blank address that int.Parse cannot read, is passed
				// to the exception manager and not thrown.
				StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode),
					"[WebPagesCamerasPropertyGrid][OnPropertyChanged]");
			}
		}

		internal int? GetSelectedItemIndex()
		{
			var id = SelectedPropertyEnumerator.Property.Id;
			// The root row has id -1, so there is no camera to return.
			if (id == -1)
			{
				return null;
			}

			// A camera header row has an id equal to the bare index, with no field bit set. It
			// falls through to null, so only field rows count as a selected camera.
			foreach (var bit in _bitArray)
			{
				if ((id & bit) == bit)
				{
					return id - bit;
				}
			}
			return null;
		}

		public override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
		{
			// Always reports valid. ValidityCheckModes.Full clears every status; other modes clear only the
			// dependent ones.
			nodeStatus = CurrentNodeStatus;
			if (validityCheckMode == ValidityCheckModes.Full)
			{
				nodeStatus.ResetAll();
			}
			else
			{
				nodeStatus.ResetDependent();
			}
			return true;
		}
	}
}
