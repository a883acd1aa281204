/*
 * Shared handler for exceptions caught in the UI: it logs the exception with the caller's location
 * tag, then shows the message ErrorCodeManager gives for it in a modal error box titled with the
 * program name.
 */
using System;
using System.Windows.Forms;
using calravia.WSConfig.Common.StaticManagers;

namespace calravia.WSConfig.Configurator.StaticManagers
{
    internal static class ExceptionManager
    {
        /// <summary>Logs the exception and tells the user its error text.</summary>
        internal static void Manage(Exception ex, string location)
        {
            LogManager.LogException(ex, location);
            MessageBox.Show(ErrorCodeManager.GetErrorMessage(ex), AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
