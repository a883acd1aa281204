using System;
using System.Windows.Forms;

namespace calravia.Plugins.CondTime
{
	/// <summary>
	/// Summary description for CondTimeForm.
	/// </summary>
	internal class CondTimeForm : PluginsForm
	{
		#region PUBLIC METHODS
		//-----------------------------------------------------------------
		//---------------------   PUBLIC METHODS   ------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// The Object constructor
		/// </summary>
		public CondTimeForm()
		{
			
			// RM must already be set by a CondTimeUtility constructor, or the text lookups throw.
			ChangeWords();
		}

		//-----------------------------------------------------------------
		//---------------------   END PUBLIC METHODS   --------------------
		//-----------------------------------------------------------------
		#endregion

		#region PRIVATE METHODS
		//-----------------------------------------------------------------
		//---------------------   PRIVATE METHODS   -----------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// Changes the buttons text
		/// </summary>
		private void ChangeWords()
		{
			// Only the button captions are localized here; the title is set by the utility.
			uiButtonCancel.Text = CondTimeUtility.RM.GetString("cancel");
			uiButtonConfirm.Text = CondTimeUtility.RM.GetString("confirm");
		}
		//-----------------------------------------------------------------
		//-------------------   END PRIVATE METHODS  ----------------------
		//-----------------------------------------------------------------
		#endregion

	}
}
