/*
 * Holds a card holder's payment and billing details as bindable properties, where most setters
 * store the value and then raise PropertyChanged with the property's name so bound views can
 * refresh. Callers do not set the card type: it is derived on demand from the first digit of the
 * card number and cached until the number changes. Clone builds a detached copy through the same
 * setters. The card number and CVV are left out of XML serialization.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TaxDeed.Domain.Entities
{
    /// <summary>
    /// Implements INotifyPropertyChanged only for the field-backed properties; ErrorMessage and
    /// Response are auto-properties and raise no change event.
    /// </summary>
    public class CreditCardInformation : INotifyPropertyChanged
    {
        private string _cardNumber;
        private string _expYear;
        private string _expMonth;
        private string _cvv;
        private string _lastName;
        private string _firstName;
        private string _address;
        private string _city;
        private string _state;
        private string _zipcode;
        private string _phoneNumber;
        /// <summary>
        /// Cached card type. Null means either not derived yet or the first digit matched no
        /// CreditCardType member, and in both cases the getter tries again on the next read.
        /// </summary>
        private CreditCardType? _cardType;

        /// <summary>
        /// Copies each public property into a new instance through its setter. The new object has
        /// no subscribers yet, so those setters notify nobody. Assigning CardType has no effect
        /// because its setter is empty, and assigning CardNumber clears the copy's cache, so the
        /// copy derives its type again on first read.
        /// </summary>
        public CreditCardInformation Clone()
        {
            var result = new CreditCardInformation();
            result.CardNumber = CardNumber;
            result.CardType = CardType;
            result.CVV = CVV;
            result.ErrorMessage = ErrorMessage;
            result.ExpirationMonth = ExpirationMonth;
            result.FirstName = FirstName;
            result.ExpirationYear = ExpirationYear;
            result.LastName = LastName;
            result.PhoneNumber = PhoneNumber;
            result.Response = Response;
            result.Address = Address;
            result.City = City;
            result.State = State;
            result.ZipCode = ZipCode;
            return result;
        }

        /// <summary>
        /// XmlSerializer skips this property, so an instance that is serialized and reloaded has no
        /// card number and therefore reports no card type.
        /// </summary>
        [XmlIgnore]
        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                _cardNumber = value;
                // Clears the cached type so the CardType getter derives it again from the new
                // number.
                _cardType = null;
                // Raising is skipped when nothing has subscribed; the same check repeats in every
                // field-backed setter.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CardNumber"));
                }
            }
        }
        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("PhoneNumber"));
                }
            }
        }
        public string ExpirationMonth
        {
            get
            {
                return _expMonth;
            }
            set
            {
                _expMonth = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExpirationMonth"));
                }
            }
        }
        public string ExpirationYear
        {
            get
            {
                return _expYear;
            }
            set
            {
                _expYear = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ExpirationYear"));
                }
            }
        }
        /// <summary>
        /// Also skipped by XmlSerializer, like CardNumber.
        /// </summary>
        [XmlIgnore]
        public string CVV
        {
            get
            {
                return _cvv;
            }
            set
            {
                _cvv = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CVV"));
                }
            }
        }
        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Address"));
                }
            }
        }
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("City"));
                }
            }
        }
        public string State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("State"));
                }
            }
        }
        public string ZipCode
        {
            get
            {
                return _zipcode;
            }
            set
            {
                _zipcode = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ZipCode"));
                }
            }
        }
        public string LastName
        {
            get
            {
                return _lastName;
            }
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
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FirstName"));
                }
            }
        }
        /// <summary>
        /// Clone copies ErrorMessage and Response, but changing them notifies no listener.
        /// </summary>
        public string ErrorMessage { get; set; }
        public string Response { get; set; }
        /// <summary>
        /// Exposed as a string so it can be bound or serialized. The setter is empty, so any value
        /// assigned here is discarded, including one set during XML deserialization.
        /// </summary>
        public string CardType
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CardNumber) && !_cardType.HasValue)
                {
                    // Converts only the first character; a non-digit such as 'X' makes
                    // Convert.ToInt32 throw FormatException out of the getter.
                    int first = System.Convert.ToInt32(CardNumber.Substring(0, 1));
                    int second = CardNumber.Length > 1 ? System.Convert.ToInt32(CardNumber.Substring(1, 1)) : 0;
                    // For a number starting with '4', first is 4. If 4 is a defined CreditCardType
                    // value it is cached; otherwise null is stored and HasValue stays false.
                    _cardType = (System.Enum.IsDefined(typeof(CreditCardType), first) ? (CreditCardType?)first : null);
                }
                // An empty nullable enum formats as an empty string, so a blank or unrecognised
                // number reads as empty text rather than null, and a recognised one reads as the
                // enum member's name.
                return _cardType.ToString();
            }
            set
            {

            }
        }
        /// <summary>
        /// Raised by the field-backed setters with the property's name; the caching inside the
        /// CardType getter raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
