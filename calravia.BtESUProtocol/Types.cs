namespace calravia.BtESUProtocol
{
    public enum OpResult
    {
        RESULT_OK,
        RESULT_ERROR,
        RESULT_ABORT
    }

    public enum Protocol
    {
        ETHERNET,
        USB,
        SERIAL
    }

    public enum OpType
    {
        OP_TYPE_START,
        OP_TYPE_PROGRESS,
        OP_TYPE_PROGRESS2,
        OP_TYPE_PROGRESS_MARQUEE,
        OP_TYPE_UI_MESSAGE
    }

    /// <summary>Result codes of an operation; the device answers with the same numbers.</summary>
    public enum ErrorCodes
    {
        NONE,
        CONNECTION_FAILED,
        WRONG_PASSWORD,
        TRANSFER_FAILED,
        DEVICE_REFUSED,
        FILE_NOT_FOUND,
        SP_INVALID,
        SP_VERSION_NOT_ALLOWED,
        PROTOCOL_NOT_SUPPORTED
    }

    /// <summary>What an operation is doing, reported with the progress events.</summary>
    public enum StatusCodes
    {
        CONNECTING,
        READING_INFO,
        SENDING_FILE,
        RECEIVING_FILE,
        SETTING_CLOCK,
        UPDATING_FIRMWARE,
        RESTARTING
    }

    public delegate void ReportProgressHandler(OpType operationType, int percentage, int operationCode, string arg);

    public delegate void ResourceClosingStartEventHandler(object arg);

    public delegate void ResourceClosingEndEventHandler(object arg);

    /// <summary>What a service pack holds, read before it is sent.</summary>
    public class ServicePackInfo
    {
        public ErrorCodes ErrorCode;
        public string FrwVersion;
    }
}
