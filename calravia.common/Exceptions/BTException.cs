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

        public int ErrorCode { get; private set; }

        public Type ErrorCodesEnum { get; private set; }
    }
}
