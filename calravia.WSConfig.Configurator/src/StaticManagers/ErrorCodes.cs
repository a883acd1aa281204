/*
 * Lists the numeric error codes that are cast to int and wrapped in BTException, for example by
 * node classes when they fail to init, build, draw or check.
 */
using calravia.common.Exceptions;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;

namespace calravia.WSConfig.Configurator.StaticManagers
{
    internal enum ErrorCodes
    {
        #region GENERAL ERRORS
        /// <summary>
        /// -1 and 0 stand outside the two ranges that follow.
        /// </summary>
        undefined = -1,
        noError = 0,
        /// <summary>
        /// General errors occupy 1000 to 1010.
        /// </summary>
        internalError = 1000,
        
        unableToSaveProject = 1001,
        idDuplicated = 1002,
        xmlResourcesNotValid = 1003,
        unableToSetValueNode = 1004,
        unableToFindDefaultConf = 1005,
        noProjectInstance = 1006,
        thinConsistentProject = 1007,
        corruptedProject = 1008,
        unableToOpenProjectNotAlterated = 1009,
        unableToOpenProject = 1010,
        #endregion

        

        #region NODE ERRORS

        /// <summary>
        /// Node errors occupy 1100 to 1108. Codes 1102, 1103, 1105 and 1106 are the ones the node
        /// classes raise when init, build, draw or check fails.
        /// </summary>
        unableToInitTreeStructure = 1100,
        unableToBuildTreeStructure = 1101,
        unableToInitNode = 1102,
        unableToBuildNode = 1103,
        unableToDrawView = 1104,
        unableToDrawNode = 1105,
        unableToCheckNode = 1106,
        unableToChangeValueNode = 1107,
        noMoreFreeAddress = 1108

        #endregion
    }
}
