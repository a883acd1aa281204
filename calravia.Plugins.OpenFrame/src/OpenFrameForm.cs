namespace calravia.Plugins.OpenFrame
{
    /// <summary>
    /// Confirm and cancel dialog that holds the grid; only the button captions are set here.
    /// </summary>
    internal class OpenFrameForm : PluginsForm
    {
        #region Forms Events

        public OpenFrameForm()
        {
            ChangeWords();
        }

        #endregion

        /// <summary>
        /// Update button words
        /// </summary>
        private void ChangeWords()
        {
            //Use the localized string of button
            uiButtonCancel.Text = OpenFrameUtility.RM.GetString("cancel");
            // Captions come from the plugin's resources so they follow the chosen language.
            uiButtonConfirm.Text = OpenFrameUtility.RM.GetString("confirm");
        }
    }
}
