using System.Collections.Generic;
using calravia.BtESUWizard.parameters;
using calravia.WSConfig.Configurator.Managers;
using calravia.WSConfig.Configurator.Project;

// Temporary, for the model-only build. Utilities/AppHelper.cs and Managers/AppController.cs need
// the UI managers and forms, and Managers/Delegates.cs the Nodes framework; until they join the
// build, this file holds the part of them that the project model and the managers call. When they
// join, this file goes.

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

    public delegate void WaitEventHandler(object source, object args);

    internal class AppController
    {
        private static List<MultiDeviceInfo> _multiDeviceInfo = new List<MultiDeviceInfo>();
        public static List<MultiDeviceInfo> MultiDeviceInfo
        {
            get { return _multiDeviceInfo; }
        }
    }
}
