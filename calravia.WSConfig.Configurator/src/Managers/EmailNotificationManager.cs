/*
 * Reads and writes the mail.conf file that configures email notification.
 * GetEmailNotificationEntity parses a fixed, line-ordered layout into an EmailNotification entity,
 * and Parse builds that same layout from the project's email settings plus an optional portal
 * account. The reader handles only the email account section at the top of the file; it stops
 * after the credential lines and never reaches the portal or default-account lines. Save and
 * PrepareForDownload write the Parse output into a target folder and copy every file in the
 * attachments folder next to it, and TransferFileToVault decides which single file that folder
 * holds. GetInstance hands out one shared instance, created under a lock.
 */
#region Using

using System;
using System.IO;
using System.Text;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Utilities;

#endregion

namespace calravia.WSConfig.Configurator.Managers
{
  /// <summary>
  /// Only static fields exist, so every instance method reads the current project through AppHelper
  /// and instances carry no state of their own.
  /// </summary>
  internal class EmailNotificationManager
  {
    #region Members

    /// <summary>
    /// Serialises the null check and the creation in GetInstance, so callers that reach it at the
    /// same time get the same object.
    /// </summary>
    private static readonly object _lockObj = new object();
    /// <summary>
    /// Created lazily by GetInstance and cleared by ReleaseInstance; the next GetInstance after a
    /// release builds a new object.
    /// </summary>
    private static EmailNotificationManager _instance;

    #endregion


    #region (De)Constructors

    /// <summary>
    /// The class constructor
    /// </summary>
    public EmailNotificationManager()
    {
    }

    #endregion


    #region Methods

    /// <summary> Returns the only session of this class </summary>
    internal static EmailNotificationManager GetInstance()
    {
      lock (_lockObj)
      {
        if (_instance == null)
          _instance = new EmailNotificationManager();
      }
      return _instance;
    }

    /// <summary> Releases the only session of this class </summary>
    internal static void ReleaseInstance()
    {
      // The next GetInstance call creates a fresh object; references handed out earlier keep
      // working.
      _instance = null;
    }

    /// <summary>
    /// Returns an "EmailNotification" entity  retrieving its data
    /// from the email notification configuration file.
    /// </summary>
    internal EmailNotification GetEmailNotificationEntity()
    {
      // Any failure lands in the catch and yields null rather than a partly filled entity, for
      // example a missing file, a missing line that reads as null, or a keyword line shorter than
      // four characters.
      try
      {
        EmailNotification emailNotification = new EmailNotification();

        string fileName = Path.Combine(AppFolderManager.GetFolder(FolderTypes.ServerMailConfigFiles), "mail.conf");

        using (StreamReader sr = new StreamReader(fileName))
        {
          // The first line is skipped unread; Parse writes "defaults" there.
          sr.ReadLine();
          string line = sr.ReadLine();
          bool optionalLineRead = false;

          emailNotification.Tls = EmailNotification.EnablingStates.Off;

          // The tls line is optional because Parse writes it only when Tls is not Off.
          // "tls_starttls on" fails this test, since its fourth character is '_' and not a space,
          // so the held line is then treated as the tls_starttls line.
          if (line.Substring(0, 4) == "tls ")
          {
            // Only the exact value "off" gives Off; any other value, including an empty one, gives
            // On.
            emailNotification.Tls = line.Replace("tls", string.Empty).Trim() == "off"
              ? EmailNotification.EnablingStates.Off : EmailNotification.EnablingStates.On;
            
            optionalLineRead = true;
          }

          // When the tls line was consumed, the tls_starttls line is read fresh; otherwise the
          // line already held is used. Only "off" maps to Off here as well.
          emailNotification.StartTls = (optionalLineRead ? sr.ReadLine().Replace("tls_starttls", string.Empty).Trim() : line.Replace("tls_starttls", string.Empty).Trim())
            == "off"
            ? EmailNotification.EnablingStates.Off : EmailNotification.EnablingStates.On;

          // The fixed folder prefix that Parse adds is stripped, so
          // "/home/calravia/cfg/extra/6/ca.pem" becomes "ca.pem".
          emailNotification.TlsTrustFile =
            Value(sr.ReadLine(), "tls_trust_file").Replace("/home/calravia/cfg/extra/6/", string.Empty);

          // Skips the blank separator line that Parse writes before the account line.
          sr.ReadLine();

          emailNotification.AccountDescription = Value(sr.ReadLine(), "account");
          emailNotification.SMTPServerAddress = Value(sr.ReadLine(), "host");

          line = sr.ReadLine();
          optionalLineRead = false;
          emailNotification.Port = string.Empty;

          // Port is optional, since Parse writes it only when it is non-blank. After "host
          // smtp.x", a following "from a@b" leaves Port empty, and that held line is reused as the
          // from line.
          if (line.Substring(0, 4) == "port")
          {
            emailNotification.Port = Value(line, "port");
            optionalLineRead = true;
          }

          emailNotification.SendersEmail = Value(optionalLineRead ? sr.ReadLine() : line, "from");

          // Parse writes "none" when there is no authentication; "none" matches no branch below
          // and so stays NoAuthentication.
          string strAuthenticationType = sr.ReadLine().Replace("auth", string.Empty).Trim();

          emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.NoAuthentication;

          if (strAuthenticationType == "login")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Login;
          else if (strAuthenticationType == "plain")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Plain;
          else if (strAuthenticationType == "cram-md5")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Cram_Md5;
          else if (strAuthenticationType == "digest-md5")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Digest_Md5;
          else if (strAuthenticationType == "starttls-plain")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.StartTls_Plain;
          else if (strAuthenticationType == "plain-plain")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Plain_Plain;
          else if (strAuthenticationType == "starttls-login")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.StartTls_Login;
          else if (strAuthenticationType == "plain-login")
            emailNotification.AuthenticationType = EmailNotification.AuthenticationTypes.Plain_Login;

          // User and password lines follow only when auth is not "none". An unrecognised auth
          // value is read as NoAuthentication, so no credential lines are read.
          if (emailNotification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication)
          {
            emailNotification.User = Value(sr.ReadLine(), "user");
            emailNotification.Password = Value(sr.ReadLine(), "password");
          }
        }

        return emailNotification;
      }
      catch
      {
        // Callers must treat null as "file could not be read".
        return null;
      }
    }

    /// <summary>The value of a mail.conf line: the text after its leading keyword, trimmed.</summary>
    private static string Value(string line, string keyword)
    {
      // A line without the keyword is returned whole, trimmed. Value("host smtp.x", "host") gives
      // "smtp.x". A null line throws, and GetEmailNotificationEntity's catch turns that into a
      // null result.
      return (line.StartsWith(keyword) ? line.Substring(keyword.Length) : line).Trim();
    }

    /// <summary>
    /// Writes the email notification configuration file in the specified folder.
    /// </summary>
    internal void Save()
    {
      // Nothing is written or copied when email is disabled and the portal is absent or disabled;
      // either one being enabled is enough to write the file.
      if (AppHelper.GetProject().Email.Enabling == "0")
        if (AppHelper.GetProject().MyHomePortal == null || AppHelper.GetProject().MyHomePortal.PortalEnablingMode == "0")
          return;

      // Parse decides which sections appear, based on the email enabling flag and the portal mode.
      using (TextWriter textWriter = new StreamWriter(Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotification), "mail.conf")))
        textWriter.Write(Parse(AppHelper.GetProject().Email.Notification,
                               AppHelper.GetProject().MyHomePortal));

      // An attachment saved before is overwritten.
      string[] files = Directory.GetFiles(AppFolderManager.GetFolder(FolderTypes.ProgramfilesEmailGateAttachments));

      // Overwrite is allowed because this folder is not cleared beforehand.
      foreach (string fileName in files)
        File.Copy(fileName, Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotification), Path.GetFileName(fileName)), true);

    }

    /// <summary>
    /// Builds the download copy. The folder is cleared first, so when both features are disabled it
    /// ends up empty, and the copies below never meet an existing file.
    /// </summary>
    internal void PrepareForDownload()
    {
      AppFolderManager.ClearFolder(FolderTypes.ContainerEmailNotificationForDownload, calravia.common.utils.BTUtil.DeleteOptions.ClearingFolder);

      if (AppHelper.GetProject().Email.Enabling == "0")
        if (AppHelper.GetProject().MyHomePortal == null || AppHelper.GetProject().MyHomePortal.PortalEnablingMode == "0")
          return;

      string filename = Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotificationForDownload), "mail.conf");

      using (TextWriter textWriter = new StreamWriter(filename))
        textWriter.Write(Parse(AppHelper.GetProject().Email.Notification,
                               AppHelper.GetProject().MyHomePortal));

      string[] files = Directory.GetFiles(AppFolderManager.GetFolder(FolderTypes.ProgramfilesEmailGateAttachments));

      foreach (string attach in files)
        File.Copy(attach, Path.Combine(AppFolderManager.GetFolder(FolderTypes.ContainerEmailNotificationForDownload), Path.GetFileName(attach)));
    }

    /// <summary>
    /// Leaves the attachments folder with at most this one file: the folder is emptied, then the
    /// file is copied in under its own name. A non-existent path leaves the folder empty, so later
    /// saves copy no attachment.
    /// </summary>
    internal void TransferFileToVault(string fileName)
    {
      AppFolderManager.ClearFolder(FolderTypes.ProgramfilesEmailGateAttachments, calravia.common.utils.BTUtil.DeleteOptions.ClearingFolder);
      if (File.Exists(fileName))
        File.Copy(fileName, Path.Combine(AppFolderManager.GetFolder(FolderTypes.ProgramfilesEmailGateAttachments), Path.GetFileName(fileName)));
    }

    /// <summary>
    /// Parses email notification and portal settings and
    /// generates a correctly formatted mail.conf file.
    /// </summary>
    /// <param name="emailNotification">The email notification settings.</param>
    /// <param name="myHomePortal">The portal settings</param>
    /// <returns>
    /// A string containing the mail.conf file.
    /// </returns>
    private static string Parse(EmailNotification emailNotification, WSConfigProject.MyHomePortalNode myHomePortal)
    {
      // Sections are appended in this order: the email defaults and account when email enabling is
      // "1", the portal account when the portal mode is "1", and the default-account line when
      // email is enabled. The email flag is read from the project, not from the parameters.
      StringBuilder sb = new StringBuilder();

      if (AppHelper.GetProject().Email.Enabling == "1")
      {
        sb.AppendLine("defaults");
        // Leaving this line out when Tls is Off is why the reader treats it as optional.
        if (emailNotification.Tls != EmailNotification.EnablingStates.Off)
          sb.AppendLine(string.Format("tls {0}", emailNotification.Tls.ToString().ToLower()));
        sb.AppendLine(string.Format("tls_starttls {0}", emailNotification.StartTls.ToString().ToLower()));
        // An empty trust file gives a bare "tls_trust_file " line. Otherwise only the file name is
        // kept, e.g. "C:\certs\ca.pem" becomes "/home/calravia/cfg/extra/6/ca.pem".
        sb.AppendLine(string.Format("tls_trust_file {0}", emailNotification.TlsTrustFile == string.Empty ? string.Empty : "/home/calravia/cfg/extra/6/" + Path.GetFileName(emailNotification.TlsTrustFile)));
        sb.AppendLine(string.Empty);
        sb.AppendLine(string.Format("account {0}", emailNotification.AccountDescription));
        sb.AppendLine(string.Format("host {0}", emailNotification.SMTPServerAddress));
        // Port is written only when non-blank; the reader then expects "from" directly after
        // "host".
        if (emailNotification.Port.Trim() != string.Empty)
          sb.AppendLine(string.Format("port {0}", emailNotification.Port));
        sb.AppendLine(string.Format("from {0}", emailNotification.SendersEmail));
        // Turns enum names into keywords, e.g. Cram_Md5 becomes "cram-md5", matching the strings
        // the reader compares; no authentication is "none".
        sb.AppendLine(string.Format("auth {0}", emailNotification.AuthenticationType == EmailNotification.AuthenticationTypes.NoAuthentication
                                                  ? "none" : emailNotification.AuthenticationType.ToString().ToLower().Replace('_', '-')));
        // Credential lines follow only when an authentication type is set, matching the reader's
        // condition.
        if (emailNotification.AuthenticationType != EmailNotification.AuthenticationTypes.NoAuthentication)
        {
          sb.AppendLine(string.Format("user {0}", emailNotification.User));
          sb.AppendLine(string.Format("password {0}", emailNotification.Password));
        }
        sb.AppendLine(string.Empty);
      }

      // The portal account block uses the portal's host, and a sender address built from its
      // Contract value.
      if (myHomePortal != null && myHomePortal.PortalEnablingMode == "1")
      {
        sb.AppendLine("account MHE");
        sb.AppendLine(string.Format("host {0}", myHomePortal.SMTPServerAddress));
        sb.AppendLine(string.Format("from {0}", string.Format("BT_{0}@portal.example", myHomePortal.Contract)));
        sb.AppendLine(string.Empty);
      }

      // Names the email account as the default; this line is absent when only the portal is
      // enabled.
      if (AppHelper.GetProject().Email.Enabling == "1")
        sb.AppendLine(string.Format("account default : {0}", emailNotification.AccountDescription));

      return sb.ToString();
    }

    #endregion
  }
}
