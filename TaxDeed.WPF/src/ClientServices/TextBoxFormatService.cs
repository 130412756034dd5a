/*
 * Fits a TextBox's text to a mask in which D (or Y) takes a digit, L a letter and B either; any
 * other mask character is inserted as a literal. CleanupInputString first keeps only the letters
 * and digits some mask slot can accept. ApplyMaskToTextBox then walks the mask and the cleaned
 * input together, rebuilds the text and moves the caret to its end. A shared TextBoxProperties
 * remembers the last box name and length, so deletions are left unformatted.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace TaxDeed.WPF.ClientServices
{
    public class TextBoxFormatService : ITextBoxFormatService
    {
        private TextBoxProperties _PriorPropertiesCheck = new TextBoxProperties();

        public void ApplyMaskToTextBox(TextBox textbox, string formatMask, bool allowWhitespace)
        {
            // Only a null box or an empty mask returns early; formatMask itself must not be null.
            if (textbox == null || formatMask == string.Empty)
            {
                return;
            }

            var txtBoxText = textbox.Text;

            //Y is treated as D for digit
            formatMask = formatMask.Replace("Y", "D").Trim().ToUpper();
            // Cleanup receives the already upper-cased mask, so a lowercase d, l or b in the mask
            // still counts as a slot.
            txtBoxText = CleanupInputString(allowWhitespace, formatMask, txtBoxText);

            //If they've just backspaced/deleted then avoid applying the formatMask
            if (_PriorPropertiesCheck.IsLengthGettingShorter(textbox.Name, textbox.Text.Length))
            {
                // The check compares the raw text length and stores the new name and length on
                // every call. After a deletion the text is left as typed, and the next longer
                // input is formatted again.
                return;
            }

            var sb = new StringBuilder();
            // inputPos indexes the cleaned input and formatPos indexes the mask; the two advance
            // independently.
            var inputPos = 0;

            for (var formatPos = 0; formatPos < formatMask.Length; formatPos++)
            {
                // The loop stops when input runs out, so trailing literals are not added. Under
                // DD-DD, input 12 gives 12 and input 123 gives 12-3.
                if (inputPos >= txtBoxText.Length) break;

                var mask = formatMask[formatPos];
                var skipDelete = false;

                var ch = txtBoxText[inputPos];

                if (mask == 'B' && (char.IsDigit(ch) || char.IsLetter(ch)))
                {
                    skipDelete = true;
                    sb.Append(ch);
                    inputPos++;
                    continue;
                }

                if (mask != 'D' && mask != 'L')
                {
                    // Literal mask characters are copied without consuming input, so 1234 typed
                    // under DD-DD becomes 12-34.
                    sb.Append(mask);
                    continue;
                }

                if (mask == 'D' && char.IsDigit(ch))
                {
                    skipDelete = true;
                    sb.Append(ch);
                }
                else if (mask == 'L' && char.IsLetter(ch))
                {
                    skipDelete = true;
                    sb.Append(ch);
                }

                inputPos++;

                // A character the slot rejects is consumed and dropped, and formatPos-- keeps the
                // same slot for the next one. Under mask DL, input 12A gives 1A.
                if (skipDelete == false)
                {
                    //Caught Invalid Characters
                    formatPos--;
                }
            }

            textbox.Text = sb.ToString();
            // Puts the caret after the last character so typing continues at the end.
            textbox.CaretIndex = textbox.Text.Length;
        }

        /// <summary>
        /// Remove all characters that don't match the format mask
        /// </summary>
        /// <param name="allowWhiteSpace"></param>
        /// <param name="formatMask"></param>
        /// <param name="txtBoxText"></param>
        /// <returns></returns>
        public string CleanupInputString(bool allowWhiteSpace, string formatMask, string txtBoxText)
        {
            // Which characters survive depends only on which slot letters appear anywhere in the
            // mask, not on their positions.
            var hasB = formatMask.Contains('B');
            var hasLetter = formatMask.Any(ch => ch == 'L');
            var hasDigit = formatMask.Any(ch => ch == 'D');

            if (allowWhiteSpace == false)
            {
                //Remove All Whitespace
                txtBoxText =
                    Regex.Replace(txtBoxText, @"\s+", "");
            }

            var newText = new StringBuilder();
            //Remove Invalid Characters
            foreach (var c in txtBoxText)
            {
                // A character is kept if it is a digit and the mask has D, a letter and the mask
                // has L, or either kind and the mask has B. Under DD-DD, input 12-3a gives 123.
                if (hasDigit && char.IsDigit(c))
                {
                    newText.Append(c);
                }
                else if (hasLetter && char.IsLetter(c))
                {
                    newText.Append(c);
                }
                else
                {
                    if (hasB && (char.IsDigit(c) || char.IsLetter(c)))
                    {
                        newText.Append(c);
                    }
                }
            }

            return newText.ToString();
        }
    }
}
