// Stands in for the Outlook interop types: Outlook is a desktop host program, so this is a plain stand-in
// that keeps the mail item's fields and neither shows nor sends anything.
namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlImportance { olImportanceHigh = 2 }

    public interface Application
    {
        dynamic CreateItem(OlItemType itemType);
    }

    public class MailItem
    {
        public string Subject { get; set; }
        public string To { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public OlImportance Importance { get; set; }
        public Attachments Attachments { get; } = new Attachments();
        public void Display(object modal) { }
        public void Send() { }
    }

    public class Attachments
    {
        public object Add(object source, object type, object position, object displayName) { return source; }
    }
}
