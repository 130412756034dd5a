/*
 * Contract for fitting a TextBox's text to a format mask and stripping characters the mask
 * rejects.
 */
using System.Windows.Controls;

namespace TaxDeed.WPF.ClientServices
{
    public interface ITextBoxFormatService
    {
        void ApplyMaskToTextBox(TextBox textbox, string formatMask, bool allowWhitespace);

        string CleanupInputString(bool allowWhiteSpace, string formatMask, string txtBoxText);
    }
}
