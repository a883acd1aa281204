using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Project;

// Temporary, for the model-only build. Utilities/AppHelper.cs needs the UI managers and forms,
// and Managers/Delegates.cs the Nodes framework; until they join the build, this file holds the
// part of them that the project model and the managers call. When they join, this file goes.

namespace calravia.WSConfig.Configurator.Utilities
{
    internal class AppHelper
    {
        public static EmailNotificationManager EmailManager
        {
            get { return EmailNotificationManager.GetInstance(); }
        }

        internal static WSConfigProject GetProject()
        {
            return ProjectXMLManager.GetInstance().GetProject();
        }
    }
}

namespace calravia.WSConfig.Configurator.Managers
{
    internal delegate void XMLModifiedEventHandler();
}
