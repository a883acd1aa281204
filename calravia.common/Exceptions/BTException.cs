using System;

namespace calravia.common.Exceptions
{
    /// <summary>
    /// The exception of the whole program: a message, an error code, and the enum that names the code.
    /// </summary>
    public class BTException : Exception
    {
        public enum ExceptionType
        {
            E_DELETING_TMP_DIR = 1,
            UNABLE_TO_COPY_FOLDER = 4
        }

        public BTException(int errorCode) : base("Error " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public BTException(string message) : base(message)
        {
        }

        public BTException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public BTException(int errorCode, string message, Type errorCodesEnum) : base(message)
        {
            ErrorCode = errorCode;
            ErrorCodesEnum = errorCodesEnum;
        }

        public BTException(ExceptionType type) : this((int)type, type.ToString(), typeof(ExceptionType))
        {
        }

        public BTException(BTExceptionCodes code) : this((int)code, code.ToString(), typeof(BTExceptionCodes))
        {
        }

        public int ErrorCode { get; private set; }

        public Type ErrorCodesEnum { get; private set; }
    }

    /// <summary>
    /// Named codes; each value is the configurator's error code of the same meaning, so that the
    /// message shown for it is the configurator's.
    /// </summary>
    public enum BTExceptionCodes
    {
        GenericException = 1000,
        ResourcesLoadingError = 1003,
        DrawingError = 1004,
        ResourcesNotFound = 1005,
        ProjectNotInitialized = 1006,
        MyHomePortalNode_Read = 1102,
        NodeInitError = 1103,
        MyHomePortalNode_BuildNode = 1103,
        GridDrawingError = 1104,
        NodeDrawingError = 1105,
        MyHomePortalNode_DrawNode = 1105,
        ValidityCheckError = 1106,
        MyHomePortalNode_DoCrossChecks = 1106,
        PropertyChangeError = 1107
    }
}
