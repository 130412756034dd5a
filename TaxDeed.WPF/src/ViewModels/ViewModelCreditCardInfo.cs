/*
 * Holds the card-payment fields a form binds to, with each setter raising PropertyChanged. WPF
 * ValidationRule classes cover the same kinds of input: a Luhn checksum on the card number, a
 * 3-to-5-character numeric CVV, a required-field check, a ZIP code pattern and a ten-digit phone
 * number. The eight-argument constructor chains to the five-argument one, which builds the expiry
 * date and names, then fills in card number, CVV and ZIP. The rules stand apart from the view
 * model and check whatever value a binding passes in.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Globalization;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;

namespace TaxDeed.WPF.ViewModels
{
    public class ViewModelCreditCardInfo : WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        private string _creditCardNumber;
        /// <summary>
        /// Holds day 1 of the expiry month; the constructor never sets another day.
        /// </summary>
        private DateTime _expDate;
        private string _cvv;
        private string _lastName;
        private string _firstName;
        private string _zipCode;
        private string _phoneNumber;


        public event PropertyChangedEventHandler PropertyChanged;

        public string CreditCardNumber
        {
            get { return _creditCardNumber; }
            set
            {
                _creditCardNumber = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CreditCardNumber"));
                }
            }
        }

        public DateTime ExpDate
        {
            get { return _expDate; }
            set
            {
                _expDate = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExpDate"));
                }
            }
        }

        public string CVV
        {
            get { return _cvv; }
            set
            {
                _cvv = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CVV"));
                }
            }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                _lastName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LastName"));
                }
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                _firstName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FirstName"));
                }
            }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set
            {
                _zipCode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ZipCode"));
                }
            }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PhoneNumber"));
                }
            }
        }
      

        #region Constructor
        /// <summary>
        /// The shorter constructor runs first and builds ExpDate; its parameter order puts
        /// firstname before lastname, unlike this one.
        /// </summary>
        public ViewModelCreditCardInfo(string creditNumber, string expMonth, string expYear, string cvv, string lastname, string firstname, string zipcode, string phoneNumber) : this(expMonth, expYear, firstname, lastname, phoneNumber)
        {
            CreditCardNumber = creditNumber;
            CVV = cvv;
            ZipCode = zipcode;
        }

        public ViewModelCreditCardInfo(string month, string year, string firstname, string lastname, string phonenumber)
        {
            // Int32.Parse throws on non-numeric text and DateTime throws for a month outside 1 to
            // 12; month "7" gives day 1 of month 7 of the parsed year.
            ExpDate = new DateTime(Int32.Parse(year), Int32.Parse(month),1);
            PhoneNumber = phonenumber;
            LastName = lastname;
            FirstName = firstname;
        }
        #endregion Constructor
    }

    #region ValidationRules
    public class CreditCardNumberValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var cardNumber = Convert.ToString(value);
            // Blank input fails before the checksum runs; the result carries an empty error
            // message.
            return new ValidationResult((!string.IsNullOrWhiteSpace(cardNumber)) && ValidateCreditCardNumber(cardNumber), string.Empty);
        }

        /// <summary>
        /// Luhn checksum: every second digit counted from the right end, starting with the
        /// second-to-last, is doubled. Example "18": length 2 gives parity 0, so '1' at index 0
        /// doubles to 2, and adding 8 makes 10, which is valid.
        /// </summary>
        private bool ValidateCreditCardNumber(string cardNumber)
        {
            int totalSum = 0;
            char digit = '\0';
            int idx = 0;
            int doubleDigit = 0;
            int cardNumberLength;
            int parity;

            cardNumberLength = cardNumber.Length;
            parity = cardNumberLength % 2;

            for (idx = 0; idx <= cardNumberLength - 1; idx++)
            {
                digit = cardNumber[idx];
                // char.GetNumericValue gives -1 for a non-digit, so a space or dash adds -1, or -2
                // when doubled, instead of rejecting the text.
                doubleDigit = System.Convert.ToInt32(char.GetNumericValue(digit));

                if ((idx % 2) == parity)
                {
                    doubleDigit *= 2;
                }
                if (doubleDigit > 9)
                {
                    // Subtracting 9 equals adding the two digits of the doubled value: 8 doubled
                    // is 16, and 16 - 9 = 7 = 1 + 6.
                    doubleDigit -= 9;
                }

                totalSum += doubleDigit;
            }
            if ((totalSum % 10) == 0)
            {
                return true;
            }

            return false;
        }
    }


    public class CVVValidator : ValidationRule
    {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            int result;
            // Convert.ToString turns null into an empty string, which fails the blank test before
            // value.ToString() is reached. The length test uses the trimmed text and allows 3 to 5
            // characters; int.TryParse accepts surrounding whitespace by default.
            var cvvText = System.Convert.ToString(value).Trim();

            return new ValidationResult((!string.IsNullOrWhiteSpace(cvvText))
            && int.TryParse(value.ToString(), out result)
            && cvvText.Length <6
             && cvvText.Length >2, "Invalid CVV.");
        }
    }

    public class BlankValidator : ValidationRule
    {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            // Null, empty and whitespace-only values fail; anything else passes.
            return new ValidationResult((value != null
             && !(string.IsNullOrWhiteSpace(value.ToString()))), "Field is Required.");
        }
    }

    public class ZipCodeValidator : ValidationRule
    {
        public override ValidationResult Validate(object value,
           CultureInfo cultureInfo)
        {
            // Input is trimmed first, so surrounding spaces are accepted; both alternatives are
            // anchored at start and end.
            Regex zipCodePattern = new Regex(@"^(\d{5}$)|(^\d{5}-\d{4})$"); // valid    12345;12345-1234    invalid +;1234;12345-123;
            var zipCode = System.Convert.ToString(value).Trim();
            return new ValidationResult((!string.IsNullOrWhiteSpace(zipCode)) &&
                 zipCodePattern.IsMatch(zipCode), "Invalid Zip Code.");
        }
    }


    public class PhoneNumberValidator : ValidationRule
    {
        public override ValidationResult Validate(object value,
          CultureInfo cultureInfo)
        {
            // Exactly ten digits after trimming; spaces, dashes or parentheses between digits
            // fail.
            Regex phoneNumberPattern = new Regex(@"^\d{10}$");// valid    1234567890
            var phoneNumber = System.Convert.ToString(value).Trim();

            return new ValidationResult((!string.IsNullOrWhiteSpace(phoneNumber))
            && phoneNumberPattern.IsMatch(phoneNumber), "Invalid Phone Number.");
        }
    }
    #endregion ValidationRules
}
