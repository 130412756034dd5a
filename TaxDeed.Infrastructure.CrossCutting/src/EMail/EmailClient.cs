/*
 * Builds one SendEmail from the address lists, the message text and the SMTPSettings' server
 * values, and returns what its Send returns. The sender is taken from the settings' FromAddress
 * and FromName.
 */
using System.Net.Mail;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.EMail
{
    /// <summary>The mail server settings kept in the program's settings (Setting.GetSMTPSettings).</summary>
    public class SMTPSettings
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string FromAddress { get; set; }
        public string FromName { get; set; }
        public bool EnableSsl { get; set; }
    }

    public static class EmailClient
    {
        /// <summary>
        /// Sends one message through SendEmail; to and cc are address lists separated by ';' or ','.
        /// </summary>
        public static bool SendEmail(string to, string cc, string subject, string body, SMTPSettings smtp, bool bodyIsHtml)
        {
            var mail = new SendEmail();
            mail.EmailFrom = new MailAddress(smtp.FromAddress, smtp.FromName);
            mail.EmailTo = new MailAddressCollection();
            // MailAddressCollection.Add takes a comma-separated list, so ';' separators become
            // commas first. For example, "a@x;b@x" adds two addresses.
            mail.EmailTo.Add(to.Replace(';', ','));
            // Cc is set only when it is not blank and is not the exact same text as to, so a copy
            // to the same list is skipped.
            if (!string.IsNullOrWhiteSpace(cc) && cc != to)
            {
                mail.EmailCc = new MailAddressCollection();
                mail.EmailCc.Add(cc.Replace(';', ','));
            }
            mail.EmailSubject = subject;
            mail.EmailBody = body;
            mail.EmailBodyIsHtml = bodyIsHtml;
            mail.EmailSmtpServer = smtp.Server;
            // A port of zero or less leaves EmailSmtpPort as SendEmail sets it.
            if (smtp.Port > 0) mail.EmailSmtpPort = smtp.Port;
            mail.EmailSmtpUsername = smtp.User;
            mail.EmailSmtpPassword = smtp.Password;
            mail.EmailSmtpSSL = smtp.EnableSsl;
            return mail.Send();
        }
    }
}
