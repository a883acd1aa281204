using System;
using calravia.common.Exceptions;

namespace calravia.common.ResManager
{
    public static class ErrorManager
    {
        /// <summary>
        /// The text of a BTException whose code the given enum names: the resource "err_&lt;name&gt;";
        /// any other exception gives its own message.
        /// </summary>
        public static string GetErrorMessage(Exception ex, BTResourceManager resourceManager, Type errorCodesEnum)
        {
            BTException btException = ex as BTException;
            if (btException != null && Enum.IsDefined(errorCodesEnum, btException.ErrorCode))
                return resourceManager.GetString("err_" + Enum.GetName(errorCodesEnum, btException.ErrorCode));
            return ex.Message;
        }
    }
}
