/*
 * Holds the settings of the account that sends notification e-mail. The constructor sets every
 * string to empty, so none of them starts null. The enums start at their first member, so a new
 * account has no authentication and both TLS and StartTLS off.
 */
namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// The e-mail account the device sends notifications through (its mail.conf).
    /// </summary>
    public class EmailNotification
    {
        /// <summary>
        /// The order gives Off the value 0 and On the value 1.
        /// </summary>
        public enum EnablingStates
        {
            Off,
            On,
        }

        public enum AuthenticationTypes
        {
            NoAuthentication,
            Login,
            Plain,
            Cram_Md5,
            Digest_Md5,
            StartTls_Plain,
            Plain_Plain,
            StartTls_Login,
            Plain_Login,
        }

        public EmailNotification()
        {
            AccountDescription = SendersEmail = SMTPServerAddress = User = Password = Port = TlsTrustFile = string.Empty;
        }

        public string AccountDescription { get; set; }

        public string SendersEmail { get; set; }

        public string SMTPServerAddress { get; set; }

        public AuthenticationTypes AuthenticationType { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The port is kept as text and is empty until set.
        /// </summary>
        public string Port { get; set; }

        public EnablingStates Tls { get; set; }

        public EnablingStates StartTls { get; set; }

        public string TlsTrustFile { get; set; }
    }
}
