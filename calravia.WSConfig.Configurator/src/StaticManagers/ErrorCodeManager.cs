/*
 * Turns an exception or an ErrorCodes value into a localized message. A code defined in ErrorCodes
 * is looked up as the resource key "err_" plus the enum name, so unableToDrawView reads
 * "err_unableToDrawView"; an undefined code gives the internal error format with its number.
 */
using System;

using calravia.common.Exceptions;

using calravia.WSConfig.Configurator.Resources.Languages;


namespace calravia.WSConfig.Configurator.StaticManagers
{
	/// <summary>
	///  Manages the error codes.
	/// </summary>
	internal class ErrorCodeManager
	{
		internal static string GetErrorMessage(Exception ex)
		{
			if (ex is BTException)
			{
                if (Enum.IsDefined(typeof(ErrorCodes), ((BTException)ex).ErrorCode))
					return Lang.ResXResourceManager.GetString(GetErrorCodeText((BTException)ex));

				return Lang.genericText_internalErrorFormat(((BTException)ex).ErrorCode);
			}

			// Other exceptions also use the internal error format, with the message for
			// NotImplementedException and the stack trace for everything else.
			if (ex is NotImplementedException)
				return Lang.genericText_internalErrorFormat(ex.Message);

			return Lang.genericText_internalErrorFormat(ex.StackTrace);
		}

		internal static string GetErrorMessage(ErrorCodes errorCode)
		{
			if (Enum.IsDefined(typeof(ErrorCodes), errorCode))
				return Lang.ResXResourceManager.GetString(string.Format("err_{0}", errorCode));

			return Lang.genericText_internalErrorFormat(((int)errorCode));
			
		}

		private static string GetErrorCodeText(BTException ex)
		{
			return string.Format("err_{0}", (ErrorCodes)ex.ErrorCode);
		}
	}
}
