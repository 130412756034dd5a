/*
 * Sends one message over SMTP with System.Net.Mail. Callers set the properties, whose defaults
 * come from the constructor, then call Send. Send copies them into a fresh MailMessage, builds an
 * SmtpClient from the server, port, credentials and SSL settings, and sends either synchronously
 * or asynchronously. When recipients are rejected as busy or unavailable and retry is on, it waits
 * and sends the whole message again. It returns true after a first-try send; otherwise the result
 * comes from the retries.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Threading;
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.EMail
{
    public class SendEmail
    {
        private MailAddress emailFrom;
        private MailAddressCollection emailTo;
        private MailAddressCollection emailCc;
        private MailAddressCollection emailBcc;
        private Attachment[] emailAttachment;
        private string emailSubject;
        private string emailBody;
        private System.Text.Encoding emailBodyEncoding;
        private bool emailBodyIsHtml;
        private MailPriority emailPriority;
        private string emailSmtpServer;
        private int emailSmtpPort;
        private string emailSmtpUsername;
        private string emailSmtpPassword;
        private bool emailSmtpSSL;
        /// <summary>
        /// When true, Send returns as soon as SendAsync starts, so true means the send was started,
        /// not delivered.
        /// </summary>
        private bool emailSendAsync;
        private bool emailTryAgainOnFailure;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep before a retry; the default 5000 blocks the calling
        /// thread for 5 seconds.
        /// </summary>
        private int emailTryAgainDelayTime;
        /// <summary>
        /// Replaced with a new MailMessage at the start of every Send, so the constructor's
        /// instance is never sent.
        /// </summary>
        private MailMessage Email;

        public MailAddress EmailFrom
        {
            get { return emailFrom; }
            set { emailFrom = value; }
        }
        public MailAddressCollection EmailTo
        {
            get { return emailTo; }
            set { emailTo = value; }
        }

        public MailAddressCollection EmailCc
        {
            get { return emailCc; }
            set { emailCc = value; }
        }

        public MailAddressCollection EmailBcc
        {
            get { return emailBcc; }
            set { emailBcc = value; }
        }

        public Attachment[] EmailAttachment
        {
            get { return emailAttachment; }
            set { emailAttachment = value; }
        }

        public string EmailSubject
        {
            get { return emailSubject; }
            set { emailSubject = value; }
        }

        public string EmailBody
        {
            get { return emailBody; }
            set { emailBody = value; }
        }

        public System.Text.Encoding EmailBodyEncoding
        {
            get { return emailBodyEncoding; }
            set { emailBodyEncoding = value; }
        }

        public bool EmailBodyIsHtml
        {
            get { return emailBodyIsHtml; }
            set { emailBodyIsHtml = value; }
        }

        public MailPriority EmailPriority
        {
            get { return emailPriority; }
            set { emailPriority = value; }
        }

        public string EmailSmtpServer
        {
            get { return emailSmtpServer; }
            set { emailSmtpServer = value; }
        }

        public int EmailSmtpPort
        {
            get { return emailSmtpPort; }
            set { emailSmtpPort = value; }
        }

        public string EmailSmtpUsername
        {
            get { return emailSmtpUsername; }
            set { emailSmtpUsername = value; }
        }

        public string EmailSmtpPassword
        {
            get { return emailSmtpPassword; }
            set { emailSmtpPassword = value; }
        }

        public bool EmailSmtpSSL
        {
            get { return emailSmtpSSL; }
            set { emailSmtpSSL = value; }
        }

        public bool EmailSendAsync
        {
            get { return emailSendAsync; }
            set { emailSendAsync = value; }
        }

        public bool EmailTryAgainOnFailure
        {
            get { return emailTryAgainOnFailure; }
            set { emailTryAgainOnFailure = value; }
        }

        public int EmailTryAgainDelayTime
        {
            get { return emailTryAgainDelayTime; }
            set { emailTryAgainDelayTime = value; }
        }

        public bool Send()
        {
            bool success;

            Email = new MailMessage();

            Email.From = emailFrom;

            // A null recipient collection makes Send return false before any network call.
            if (emailTo != null)
                foreach (MailAddress address in emailTo)
                    Email.To.Add(address);
            else
                return false;

            if (emailCc != null)
                foreach (MailAddress address in emailCc)
                    Email.CC.Add(address);

            if (emailBcc != null)
                foreach (MailAddress address in emailBcc)
                    Email.Bcc.Add(address);

            if (emailAttachment != null)
                for (int i = 0; i < emailAttachment.Length; i++)
                    Email.Attachments.Add(emailAttachment[i]);

            // Line breaks become spaces to keep the subject on one header line, e.g.
            // "Deed\r\nNotice" becomes "Deed  Notice" with two spaces; a null subject throws here.
            Email.Subject = emailSubject.Replace("\n", " ").Replace("\r", " ");
            Email.Body = emailBody;
            Email.BodyEncoding = emailBodyEncoding;
            Email.IsBodyHtml = emailBodyIsHtml;
            Email.Priority = emailPriority;

            SmtpClient smtp = new SmtpClient(emailSmtpServer, emailSmtpPort);
            // Credentials are set even when username and password are empty, as they are by
            // default.
            smtp.Credentials = new NetworkCredential(emailSmtpUsername, emailSmtpPassword);
            smtp.EnableSsl = emailSmtpSSL;

            success = true;

            // Only recipient failures are caught; other exceptions, such as connection errors,
            // propagate out of Send.
            try
            {
                // userState is handed to SendAsync and comes back in the completion event
                // arguments.
                object userState = "";
                if (emailSendAsync)
                    smtp.SendAsync(Email, userState);
                else
                    smtp.Send(Email);
                // A first attempt that does not throw returns here; success matters only on the
                // failure path.
                return true;
            }
            catch (SmtpFailedRecipientException ex)
            {
                // Each failed recipient is checked on its own; a busy or unavailable mailbox
                // triggers a resend of the whole message to all recipients. A single failed
                // recipient is thrown on its own and checked the same way.
                SmtpFailedRecipientException[] failures = (ex as SmtpFailedRecipientsException)?.InnerExceptions ?? new[] { ex };
                // success is reset to false for each failure, so the last failure decides the
                // result: with [busy, busy] and both resends working the result is true, but with
                // [busy, rejected] it is false. Each busy or unavailable entry resends to every
                // recipient, so two such entries mean two resends.
                for (int i = 0; i < failures.Length; i++)
                {
                    success = false;
                    SmtpStatusCode status = failures[i].StatusCode;
                    if (status == SmtpStatusCode.MailboxUnavailable || status == SmtpStatusCode.MailboxBusy)
                    {
                        try
                        {
                            // With retry off, success stays false for this failure.
                            if (emailTryAgainOnFailure)
                            {
                                Thread.Sleep(emailTryAgainDelayTime);
                                object userState = "";
                                if (EmailSendAsync)
                                    smtp.SendAsync(Email, userState);
                                else
                                    smtp.Send(Email);
                                success = true;
                            }
                        }
                        catch
                        {
                            // Any exception from the resend, including another recipient failure,
                            // is swallowed and counted as failure.
                            success = false;
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Defaults: a local server on port 25 without SSL, empty credentials, an HTML body, normal
        /// priority, a synchronous send, and retry on with a 5-second delay.
        /// </summary>
        public SendEmail()
        {
            this.Email = new MailMessage();
            this.emailFrom = null;
            this.emailTo = null;
            this.emailBcc = null;
            this.emailCc = null;
            this.emailAttachment = null;
            this.emailSubject = "";
            this.emailBody = "";
            this.emailBodyEncoding = System.Text.Encoding.Default;
            this.emailBodyIsHtml = true;
            this.emailPriority = MailPriority.Normal;
            this.emailSmtpServer = "127.0.0.1";
            this.emailSmtpPort = 25;
            this.emailSmtpUsername = "";
            this.emailSmtpPassword = "";
            this.emailSmtpSSL = false;
            this.emailSendAsync = false;
            this.emailTryAgainOnFailure = true;
            this.emailTryAgainDelayTime = 5000;
        }
    }
}
