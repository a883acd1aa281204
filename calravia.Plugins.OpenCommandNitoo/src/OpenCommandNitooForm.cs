/*
 * Sets the base dialog's Cancel and Confirm captions from this plug-in's own resource texts.
 */
namespace calravia.Plugins.OpenCommandNitoo
{
    internal class OpenCommandNitooForm : PluginsForm
    {
        public OpenCommandNitooForm()
        {
            uiButtonCancel.Text = OpenCommandNitooUtility.RM.GetString("cancel");
            uiButtonConfirm.Text = OpenCommandNitooUtility.RM.GetString("confirm");
        }
    }
}
