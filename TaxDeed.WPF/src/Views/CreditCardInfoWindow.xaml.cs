/*
 * Edits the credit card details for a payment in a dialog, and also takes in card data typed into
 * the number box by a card swipe. The constructor fills a view model from stored card information,
 * or from the current month and the given name and phone number. A swipe is detected and parsed in
 * KeyDown, which fills the name and expiration fields and keeps the card number. KeyUp then puts
 * that number in place of the raw swipe text. Ok_Click closes the dialog with a true result only
 * when no field has a validation error, and GetCreditInfo reads the values back from the controls.
 */
namespace TaxDeed.WPF.Views
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Domain.Entities;
    using Telerik.Windows.Controls;
    using Timer = System.Timers.Timer;

    public partial class CreditCardInfoWindow : RadWindow
    {
        private readonly Timer cardTimer = new Timer();

        public CreditCardInfoWindow(CreditCardInformation creditInfo, string firstName, string lastName, string phoneNumber)
        {
            InitializeComponent();

            // Shows the expiration picker in month/year form, since a card expiration has no day.
            ExpDate.Culture = new CultureInfo("en-US") { DateTimeFormat = new DateTimeFormatInfo { ShortDatePattern = "MM/yyyy" } };
            // Dates before now can't be selected, and the displayed range starts at the same
            // point, so an expired card can't be picked.
            ExpDate.SelectableDateStart = DateTime.Now;

            ExpDate.DisplayDateStart = ExpDate.SelectableDateStart;

            if (creditInfo != null)
            {
                DataContext =
                    new ViewModels.ViewModelCreditCardInfo(creditInfo.CardNumber, creditInfo.ExpirationMonth,
                                                           creditInfo.ExpirationYear, creditInfo.CVV,
                                                           creditInfo.LastName, creditInfo.FirstName,
                                                           creditInfo.ZipCode, creditInfo.PhoneNumber);
            }
            else
            {
                // With no stored card, the expiration is seeded from the current month and year.
                DataContext = new ViewModels.ViewModelCreditCardInfo(ExpDate.DisplayDateStart.Value.Month.ToString(), ExpDate.DisplayDateStart.Value.Year.ToString(), firstName, lastName, phoneNumber);
            }

            // Owning the dialog by the main window keeps it over that window.
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Builds the result from the controls' current text rather than the view model; ExpDate
        /// must have a selected date, or reading SelectedDate.Value throws.
        /// </summary>
        public CreditCardInformation GetCreditInfo()
        {
            var creditInfo = new CreditCardInformation();

            creditInfo.CardNumber = CreditCardNumber.Text;
            creditInfo.ExpirationYear = ExpDate.SelectedDate.Value.Year.ToString();
            creditInfo.ExpirationMonth = ExpDate.SelectedDate.Value.Month.ToString();
            creditInfo.CVV = CVV.Text;
            creditInfo.LastName = LastName.Text;
            creditInfo.FirstName = FirstName.Text;
            creditInfo.ZipCode = ZipCode.Text;
            // The phone control holds its value as an object, so it is turned into a string here.
            creditInfo.PhoneNumber = Convert.ToString(PhoneNumber.Value);

            return creditInfo;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Each of the seven input controls must be free of binding validation errors before
            // the dialog reports success.
            if (
                !Validation.GetHasError(CreditCardNumber) && !Validation.GetHasError(CVV) &&
                !Validation.GetHasError(FirstName) && !Validation.GetHasError(LastName) &&
                !Validation.GetHasError(ZipCode) && !Validation.GetHasError(ExpDate) &&
                !Validation.GetHasError(PhoneNumber))
            {
                DialogResult = true;
                Close();
            }
            else
            {
                new ClientServices.MessageboxService.MessageBoxService().Show("Some fields are invalid.", "Invalid Fields",
                                                                              ClientServices.MessageboxService.GenericMessageBoxButton.Ok,null);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Set by the KeyDown handler when the number box holds a parsed swipe, and read by the
        /// KeyUp handler to decide whether to replace the text.
        /// </summary>
        private bool IsCard { get; set; }

        private string CNumber { get; set; }
        /// <summary>
        /// A swipe counts as recognized when the box text is longer than 60 characters, starts with
        /// "%B", ends with "?" and contains ";". The name field sits between the first and last
        /// "^".
        /// </summary>
        private void RadWindow_KeyDown_1(object sender, KeyEventArgs e)
        {
            string card = CreditCardNumber.Text;
            var lastCaretPos = card.LastIndexOf("^");
            // Reset on every key press, so KeyUp only replaces the text after a key press whose
            // text matched.
            IsCard = false; 
            
            if (card.Length > 60 && card.StartsWith("%B") && card.Substring(card.Length - 1, 1) == "?" && card.Contains(";"))
            {
                IsCard = true;

                var firstCaretPos = card.IndexOf("^");
                var slashPos = card.IndexOf("/");

                string dateSwipe;
                DateTime date;

                // Picks how to split the name. When the first "/" in the text comes more than one
                // character before the last "^", or there is no "/" at all, the name field is
                // split at its first "/" into last and first name.
                if (lastCaretPos - slashPos > 1)
                {
                     string fullName = card.Substring(firstCaretPos + 1, lastCaretPos - firstCaretPos - 1);
                        var nameSplitPos = fullName.IndexOf("/");
                        
                        // With no "/" in the name field, the whole field is taken as the last name.
                        string lastName = nameSplitPos < 0 ? fullName : fullName.Substring(0, nameSplitPos);
                        string firstName = nameSplitPos < 0 ? "" : fullName.Substring(nameSplitPos + 1, fullName.Length - nameSplitPos - 1);
                        // The card number is taken as the 16 characters after "%B", with any "^"
                        // among them removed.
                        CNumber = card.Substring(2, 16).Replace("^", "");
                        LastName.Text = lastName;
                        FirstName.Text = firstName;
                }
                else
                { 
                    // Here the name is read from the first "^" up to the first "/". It is split at
                    // its last space, with the text before the space as the first name and the
                    // rest as the last name.
                    string fullName = card.Substring(firstCaretPos + 1, slashPos - firstCaretPos - 1);
                    var nameSplitPos = fullName.LastIndexOf(" ");
                    string lastName = fullName.Substring(nameSplitPos, fullName.Length - nameSplitPos );
                    string firstName = fullName.Substring(0, nameSplitPos);
                     CNumber = card.Substring(2, 16).Replace("^", "");
                    LastName.Text = lastName;
                    FirstName.Text = firstName;
                }
                    // The four characters after the last "^" are year then month. For example,
                    // "2608" becomes "08/1/2026", the first day of that month, which is then
                    // parsed in the current culture.
                    dateSwipe = card.Substring(lastCaretPos + 1, 4);
                    dateSwipe = dateSwipe.Substring(2, 2) + "/1/20" + dateSwipe.Substring(0, 2);
                    // If parsing fails, date keeps DateTime.MinValue, and that is what goes into
                    // the picker.
                    DateTime.TryParse(dateSwipe, out date);
                
                    ExpDate.SelectedValue = date;
                    IsCard = true;
            }
        }

        /// <summary>
        /// Clears the swipe flag and the number box, then stops cardTimer.
        /// </summary>
        private void DisplayCardValuesEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            IsCard = false;
            ClearTextBoxes();
            cardTimer.Stop();
        }
        private void ClearTextBoxes()
        {
            CreditCardNumber.Text = "";

        }


        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CreditCardNumber.Focus();
        }

        /// <summary>
        /// Runs after KeyDown has parsed the swipe and puts the extracted card number in place of
        /// the raw swipe text.
        /// </summary>
        private void RadWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (IsCard)
            {
                CreditCardNumber.Text = CNumber;
            }
        }
    }
}
