/*
 * Edits the IP enabling node as a root category with one sub-category per address range, each
 * holding a string property edited through a button. Clicking that button opens IPAddressRangeForm
 * on the range, writes the accepted range into the node and the grid cell, and flags the project
 * as modified. Property ids encode the range index: sub-category ids count up from 0, and each
 * value property uses that id plus BitRangeValue. The button handler and GetSelectedRangeIndex
 * take the index back from these ids. SetData must run before Draw or a click, because both read
 * _nodeValue.
 */
using System.Windows.Forms;
using calravia.WSConfig.Configurator.Project;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.common.Exceptions;
using calravia.WSConfig.Common;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Resources;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class IPEnablingPropertyGrid : WSPropertyGrid
	{
        /// <summary>
        /// Offset added to a range's sub-category id to form the id of its value property. For
        /// example, range 2 gets sub-category id 2 and property id 0x102. The decoding relies on
        /// sub-category ids staying below this offset, that is, on fewer than 256 ranges.
        /// </summary>
        internal const int BitRangeValue = 0x100;

		/// <summary>
		/// Set only by SetData; it is null if the data was not an IpEnablingNode.
		/// </summary>
		private WSConfigProject.IpEnablingNode _nodeValue;

        #region Costruttori

        public IPEnablingPropertyGrid(string nodeName, ImageList imageList) : base(nodeName,imageList)
		{
            // ImageListValues è di tipo ImageList[]
            // Il costruttore di base ne alloca solo DefaultCapacity = 4 impostandoli a null
            // quindi quelli extra li devo inizializzare io!
            base.ImageListValues = new ImageList[1];
            // Each slot gets its own ImageList so that the FillValuesIcons calls below have a list
            // to fill.
            for (int i = 0; i < base.ImageListValues.Length;i++)
            {
                base.ImageListValues[i]=new ImageList();
            }
            // enabled :
            base.FillValuesIcons(GenericRes.enabled,0,1);
            // disabled :
            base.FillValuesIcons(GenericRes.disabled,0, 1);
		}
	    #endregion

		#region Funzioni pubbliche

        public override void SetData(object data)
		{
			try
			{
				// The as cast yields null for any other type instead of throwing. A null then
				// fails in Draw when Count is read, and is reported as unableToDrawView.
				_nodeValue = data as WSConfigProject.IpEnablingNode;
			}
			catch (System.Exception ex)
			{
				Common.StaticManagers.LogManager.LogException(ex,"[IPEnablingPropertyGrid][SetData]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
			}
		}

		public override void Draw(string nodeLabel)
		{
			try
			{
				base.Draw(nodeLabel);

				// Id is reset to -1 here and also passed as the root id, so the first Id++ in the
				// loop gives range 0 the id 0.
				RootEnum = AppendRootCategory(Id = -1, nodeLabel);
                RootEnum.Property.Comment = Lang.prpGrid_ipEnabling_comment;
				RootEnum.Property.ImageIndex = (int)eImages.root;

                PropertyEnumerator subEnum;
                PropertyEnumerator property;
                int index, key;

                for (index = 0; index < _nodeValue.Count; index++)
                {
                    // Incremented before use, so sub-category ids equal the zero-based range
                    // index: 0, 1, 2 and so on.
                    Id++;
                    //ENUMERATORE CATEGORIA
                    subEnum = AppendSubCategory(RootEnum, Id, string.Format(Lang.prpGrid_ipenabling_range_header, index + 1));
                    subEnum.Property.Tag = PropertyStatusTags.OK;
                    subEnum.Property.ImageIndex = 1;

                    //ENUMERATORE PROPERTY
                    key = Id + BitRangeValue;
                    // The key takes the sub-category id plus the offset; for index 0 that is 0 +
                    // 0x100 = 256.
                    property = AppendManagedProperty(subEnum, key, Lang.prpGrid_ipenabling_rangeValue_title, typeof(string), _nodeValue[index], Lang.prpGrid_ipenabling_rangeValue_comment);
                    property.Property.Tag = PropertyStatusTags.OK;
                    // The button feel is what makes clicks on this property arrive in
                    // OnPropertyButtonClicked.
                    property.Property.Feel = GetRegisteredFeel("button");
                }

			}
			catch (System.Exception ex)
			{
				Common.StaticManagers.LogManager.LogException(ex, "[IPEnablingPropertyGrid][Draw]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
			}
		}

		protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
		{
			try
			{
				base.OnPropertyButtonClicked(e);

				int id = e.PropertyEnum.Property.Id;
                // Only value properties carry a button, so the id always includes the offset. For
                // example, 0x101 - 0x100 gives range index 1.
                int index = id - BitRangeValue;
                IPAddressRangeForm frmIPRange = new IPAddressRangeForm();
				frmIPRange.SetValue(_nodeValue[index]);
				frmIPRange.ShowDialog();
                // On cancel, neither the node nor the grid is touched, and the project is not
                // flagged.
                if (frmIPRange.DialogResult == DialogResult.Cancel)
                {
                    return;
                }
                var AddressRange = frmIPRange.AddressRange;
				if (AddressRange == null)
				{
					// This throw is caught below, reported as unableToChangeValueNode, and
					// followed by a redraw.
					throw new System.Exception("newValue is null");
				}
                // The node is updated first, then the cell text, then the project is marked
                // modified.
                _nodeValue[index]= AddressRange;
                e.PropertyEnum.Property.Value.SetValue(AddressRange);
                e.PropertyChanged = true;
                AppHelper.GetProject().ReportModifications();
			}
			catch (System.Exception)
			{
				ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[IPEnablingPropertyGrid][OnPropertyButtonClicked]");
				// Redrawing the selected node rebuilds the grid from the node's values, so the
				// view matches the data after a failure.
				AppHelper.TreeManager.SelectedNode.DrawNode();
			}
		}

		/// <summary>
		/// No checks here; always valid. Full mode resets every status, other modes only the
		/// dependent ones.
		/// </summary>
		public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
		{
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

        internal int? GetSelectedRangeIndex()
        {
            // Ids map as follows: -1 is the root, values with the 0x100 bit are range properties,
            // and anything else is a sub-category id, which already equals the range index.
            int numericVal = SelectedPropertyEnumerator.Property.Id;
            if (numericVal == -1)
            {
                return null;
            }
            if ((numericVal & BitRangeValue) == BitRangeValue)
            {
                // Example: 0x103 gives 3. The sub-category id 3 also gives 3 through the final
                // return.
                return numericVal - BitRangeValue;
            }
            return numericVal;
        }

		#endregion
	}
}
