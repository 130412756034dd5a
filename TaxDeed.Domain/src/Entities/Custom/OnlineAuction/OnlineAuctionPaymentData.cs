namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// The online auction payment data.
    /// </summary>
    [XmlRoot("taxdeedauction")]
    public class OnlineAuctionPaymentData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineAuctionPaymentData"/> class.
        /// </summary>
        public OnlineAuctionPaymentData()
        {
            // Both are created empty so that FirstPayment and serialization never meet a null.
            this.Case = new OnlineAuctionPaymentCaseInfo();
            this.Payments = new List<Payment>();
        }

        #region Props
        /// <summary>
        /// Gets or sets the auction date.
        /// </summary>
        public string AuctionDate { get; set; }

        /// <summary>
        /// Gets or sets the Case.
        /// </summary>
        public OnlineAuctionPaymentCaseInfo Case { get; set; }

        /// <summary>
        /// Gets or sets the payments.
        /// </summary>
        public List<Payment> Payments { get; set; }

        /// <summary>
        /// Gets the first payment.
        /// </summary>
        public Payment FirstPayment
        {
            // Returns null when there are no payments. Payments set to null from outside would
            // throw here.
            get
            {
                if (this.Payments.Count > 0)
                {
                    return this.Payments[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the source key.
        /// </summary>
        public string SourceKey { get; set; }

        /// <summary>
        /// Gets or sets the source data.
        /// </summary>
        public string SourceData { get; set; }
        #endregion

        #region Serialize 
        public string ToXML()
        {
            // The root "taxdeedauction" is lower case and must match both XmlRoot and LoadXML.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType(), "taxdeedauction");
        }

        /// <summary>
        /// The temp file is copied into place. An existing target is overwritten.
        /// </summary>
        public void SaveToXML(string file)
        {
            var xml = this.ToXML();
            var tfile = System.IO.Path.GetTempFileName();
            try
            {
                System.IO.File.WriteAllText(tfile, xml);
                System.IO.File.Copy(tfile, file, true);
            }
            finally
            {
                System.IO.File.Delete(tfile);
            }
        }

        public static OnlineAuctionPaymentData LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionPaymentData>(xml, "taxdeedauction");
        }

        public static OnlineAuctionPaymentData LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionPaymentData>(xml, "taxdeedauction");
        }
        #endregion
    }

    /// <summary>
    /// Case part of an auction payment record. BidderNumber and NewOwner identify the winning
    /// buyer.
    /// </summary>
    public class OnlineAuctionPaymentCaseInfo
    {
        public long CaseID { get; set; }

        public string FileNumber { get; set; }

        public string BidderNumber { get; set; }

        /// <summary>
        /// Gets or sets the NewOwner.
        /// </summary>
        public string NewOwner { get; set; }

        /// <summary>
        /// Gets or sets the Street.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the City.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the State.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the Zip.
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets the Phone.
        /// </summary>
        public string Phone { get; set; }
    }

    /// <summary>
    /// The payment.
    /// </summary>
    public class Payment : INotifyPropertyChanged
    {
        /// <summary>
        /// Only Amount, AuthNum and PaymentTypeId raise PropertyChanged. The other fields change
        /// without notifying anyone.
        /// </summary>
        private decimal _amount;
        private string _authNum;
        private Int64 _paymentTypeId;

        public event PropertyChangedEventHandler PropertyChanged;

        public decimal Amount
        {
            get { return this._amount; }
            set
            {
                this._amount = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Amount"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the PayType.
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// Raises the change event on every set, even when the value is unchanged.
        /// </summary>
        public string AuthNum
        {
            get { return this._authNum; }
            set
            {
                this._authNum = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AuthNum"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Street.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the City.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the State.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the Zip.
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets the PhoneNumber.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the PaymentTypeId.
        /// </summary>
        public Int64 PaymentTypeId
        {
            get { return this._paymentTypeId; }
            set
            {
                this._paymentTypeId = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PaymentTypeId"));
                }
            }
        }
    }
}
