/*
 * Pairs a server address string with a mode that marks it as an IP address or a name, and
 * IsIPAddress delegates the IP check to Validator.CheckIP.
 */
using calravia.common.BTValidator;

namespace calravia.WSConfig.Configurator
{
    internal class ServerAddressValue
    {
        internal enum ServerAddressModes { IP = 0, Name = 1 };

        internal ServerAddressModes Mode { get; set; }
        internal string Value { get; set; }

        internal ServerAddressValue(ServerAddressModes serverAddressMode, string value)
        {
            Mode = serverAddressMode;
            Value = value;
        }

        internal static bool IsIPAddress(string value)
        {
            // check IP address
            return Validator.CheckIP(value);
        }

    }
}
