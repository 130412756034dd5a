/*
 * Builds mail items in the Outlook desktop client through COM interop. Each method creates its own
 * Outlook application object from the class ID in the code, makes a new mail item, fills subject,
 * recipient and body, and marks it high importance. Both CreateEMail overloads leave the item open
 * on screen as an unsent draft for the user to finish. SendEMail sends it at once from the
 * signed-in profile. Nothing is shared between calls.
 */
using System;
using System.Collections.Specialized;
using Microsoft.Office.Interop.Outlook;

namespace TaxDeed.Infrastructure.CrossCutting.Utilities.EMail
{
    public static class OutlookEmail
    {
        /// <summary>
        /// Creates an email as draft in the outlook client
        /// </summary>
        /// <param name="subject">Email subject</param>
        /// <param name="body">Email body</param>
        /// <param name="to">Email to</param>
        /// <param name="file">File attachment</param>
        public static void CreateEMail(string subject, string body, string to, string file)
        {
            var outlookapp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            MailItem newEmail = outlookapp.CreateItem(OlItemType.olMailItem);
            newEmail.Subject = subject;
            newEmail.To = to;
            newEmail.Body = body;
            // Type.Missing fills the optional type, position and display-name arguments so Outlook
            // uses its defaults; file must be a path Outlook can read.
            newEmail.Attachments.Add(file, Type.Missing, Type.Missing, Type.Missing);
            newEmail.Importance = OlImportance.olImportanceHigh;
            // Display(false) opens the draft window without making it modal, so the call returns
            // while the draft stays open.
            newEmail.Display(false);
        }

        /// <summary>
        /// Sends an email from the logged on desktop account
        /// </summary>
        /// <param name="subject">Email subject</param>
        /// <param name="body">Email body</param>
        /// <param name="to">Email to</param>
        public static void SendEMail(string subject, string body, string to)
        {
            Microsoft.Office.Interop.Outlook.Application outlookapp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            MailItem newEmail = outlookapp.CreateItem(OlItemType.olMailItem);
            newEmail.Subject = subject;
            newEmail.To = to;
            newEmail.Body = body;
            newEmail.Importance = OlImportance.olImportanceHigh;
            // Send queues the item in Outlook without showing a window; this overload adds no
            // attachments.
            newEmail.Send();
        }

        /// <summary>
        /// The version to process multiple attachments and html content
        /// </summary>
        public static void CreateEMail(string subject, string body, bool bodyIsHtml, string to, StringCollection files)
        {
            var outlookapp = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            MailItem newEmail = outlookapp.CreateItem(OlItemType.olMailItem);
            newEmail.Importance = OlImportance.olImportanceHigh;
            newEmail.Subject = subject;
            newEmail.To = to;
            // Body and HTMLBody are alternatives: HTML goes to HTMLBody so Outlook renders the
            // markup instead of showing the tags.
            if (!bodyIsHtml)
            {
                newEmail.Body = body;
            }
            else
            {
                newEmail.HTMLBody = body;
            }
            // files must not be null; an empty collection gives a draft with no attachments.
            foreach (var file in files)
            {
                // Null entries are skipped, so a collection with gaps still attaches the remaining
                // paths.
                if (file != null)
                {
                    newEmail.Attachments.Add(file, Type.Missing, Type.Missing, Type.Missing);
                }
            }
            newEmail.Importance = OlImportance.olImportanceHigh;
            newEmail.Display(false);

        }

    }
}
