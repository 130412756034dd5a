/*
 * Carries the note type picked in the note dialog and whether one was picked.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectNoteParms
    {
        public NoteType NoteType { get; set; }
        public bool NoteSet { get; set; }
    }
}
