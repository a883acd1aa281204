namespace calravia.Plugins.CondTime
{
	using System;
	using System.Collections;
	using System.Resources;
	using System.Security.Policy;
	using System.Reflection;
	using System.Windows.Forms;
	using VisualHint.SmartPropertyGrid;

	using calravia.common.Exceptions;

	/// <summary>
	/// Summary description for PrpCondTime.
	/// </summary>
	public class PrpCondTime : TiPropertyGrid 
	{
		/// <summary>
		/// The PrpCondTime constructor
		/// </summary>
		internal PrpCondTime()
		{
			(PluginsUtility.GetForm as PluginsForm).ConfirmClicked+=new ConfirmClickedEventHandler(GetForm_ConfirmClicked);

			// The resource name must match the embedded resource file of this assembly, or the
			// clock icon lookup below returns null.
			ImgResourceManager = new ResourceManager("CondTime.MainResources",Assembly.GetExecutingAssembly());

			// Only one image list is needed, because the grid shows a single icon at index 0.
			ImageListValues = new ImageList[1];
			for(int i = 0;i<ImageListValues.Length;i++)
			{
				ImageListValues[i] = new ImageList();
			}

			// The last two arguments are assumed to be the first image index and the count of
			// icons loaded; only this icon is used.
			FillValuesIcons((System.Drawing.Icon)ImgResourceManager.GetObject("clock"),0,1);
			ImageList = ImageListValues[0];
		}

		/// <summary>
		/// Eventhandler for the SmartPropertyGrid ConfirmClicked event
		/// </summary>
		private void GetForm_ConfirmClicked()
		{
			// Passes the edited list rather than a copy; the utility's handler copies each item
			// before the dialog is disposed.
			ConfirmClicked(_tmpItemList);
		}

		public override void RePopulate(int focusIndex)
		{
			// Restarting the id at 0 before clearing keeps property ids in step with the Id++
			// sequence used by Populate.
			Id = 0;
			this.Clear();

			// Passing null for the label and list keeps the ones held from the previous Populate
			// call.
			Populate(null, null, focusIndex);
		}

		/// <summary>
		/// Fills the SmartPropertyGrid content
		/// </summary>
		/// <param name="label">The Property Grid label</param>
		/// <param name="focusIndex">The property that the focus will be set</param>
		/// <param name="tmpPluginsItemList">The current list of items</param>
		public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple, bool isPointToPoint)
		{
			// This overload does nothing, so a caller using the multiple or point-to-point flags
			// gets an empty grid.
			return;
		}

		/// <summary>
		/// Fills the SmartPropertyGrid content
		/// </summary>
		/// <param name="label">The Property Grid label</param>
		/// <param name="focusIndex">The property that the focus will be set</param>
		/// <param name="tmpPluginsItemList">The current list of items</param>
		public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex)
		{
			this.Populate(label, tmpPluginsItemList, focusIndex, CondTimeVisualizationFormat.HHMMSS);
		}

		/// <summary>
		/// Fills the SmartPropertyGrid content
		/// </summary>
		/// <param name="label">The Property Grid label</param>
		/// <param name="focusIndex">The property that the focus will be set</param>
		/// <param name="tmpPluginsItemList">The current list of items</param>
		/// <param name="format">The format of the visualization</param>
		public void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex, CondTimeVisualizationFormat format)
		{
			try
			{
				if(label != null)
				{
					Label = label;
				}

				if(tmpPluginsItemList != null)
				{
					// The new list is replaced at once by the caller's list, so edits below change
					// the caller's items directly.
					_tmpItemList = new ArrayList();
					_tmpItemList = tmpPluginsItemList;
				}

				// The root category takes the first id and the clock property the next one;
				// RePopulate relies on this order starting from 0.
				RootEnum=AppendRootCategory(Id++, Label);

				RootEnum.Property.ImageIndex=0;
				RootEnum.Property.Comment = CondTimeUtility.RM.GetString("condTimeDesc");

				// il campo 
				PropertyEnumerator orologio = AppendManagedProperty(RootEnum, Id++, CondTimeUtility.RM.GetString("clock"), typeof(DateTime), ((CondTimeItem)_tmpItemList[0]).ValueParser.Value, CondTimeUtility.RM.GetString("clockDesc"));
				orologio.Property.Tag = "OK";
				orologio.Property.Feel = GetRegisteredFeel("datetime");
				switch(format)
				{
					// Every format other than HHMM, Unknown included, falls to hh:mm:ss.
					case CondTimeVisualizationFormat.HHMM:
					{
						orologio.Property.Look = new VisualHint.SmartPropertyGrid.PropertyDateTimeLook("HH:mm");
						break;
					}
						
					default:
					{
							
						orologio.Property.Look = new VisualHint.SmartPropertyGrid.PropertyDateTimeLook("HH:mm:ss");

						break;
					}
				}
				

			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[PrpCondTime][Populate]",ex);
				if(ex is BTException)
					throw;
				else
					throw new BTException(CondTimeUtility.RM.GetString("cantGeneratePlugin"),ex);
			}
		}

		/// <summary>
		/// Fills the SmartPropertyGrid content
		/// </summary>
		/// <param name="label">The Property Grid label</param>
		/// <param name="focusIndex">The property that the focus will be set</param>
		/// <param name="tmpPluginsItemList">The current list of items</param>
		/// <param name="isMultiple">Defines if the input field should be single or multiple input</param>
		public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple)
		{
			Populate(label, tmpPluginsItemList, focusIndex);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			try
			{
				base.OnPropertyChanged (e);

				// The display string is parsed again as a date or time, so seconds are dropped
				// when the grid shows hh:mm.
				string value = e.PropertyEnum.Property.Value.DisplayString.Trim();

					((CondTimeItem)_tmpItemList[0]).ValueParser = new CondTimeParser(CondTimeParser.GetSecondsValue(value));
			
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[PrpCondTime][OnPropertyChanged]",ex);
				if(ex is BTException)
					throw;
				else
					throw new BTException(CondTimeUtility.RM.GetString("cantGeneratePlugin"),ex);
			}
		}

		// Declaration of the event
		public event PrpConfirmClickedEventHandler ConfirmClicked;

		private ArrayList _tmpItemList;
	}

	/// <summary>
	/// Event declaration for notifying the need to Open a Form
	/// </summary>
	public delegate void PrpConfirmClickedEventHandler(ArrayList tmpItemList);

}
