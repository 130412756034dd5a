/*
 * Defines a Prism event type whose payload carries a file path string and a stamp flag, both set
 * through the constructor.
 */
using Microsoft.Practices.Prism.Events;

namespace TaxDeed.WPF.Events
{
    public class AddDocToCase : CompositePresentationEvent<AddDocToCaseParams>
    {
    }

    public class AddDocToCaseParams
    {
        public string File { get; set; }
        public bool Stamp { get; set; }

        public AddDocToCaseParams(string file, bool stamp)
        {
            File = file;
            Stamp = stamp;
        }
    }
}
