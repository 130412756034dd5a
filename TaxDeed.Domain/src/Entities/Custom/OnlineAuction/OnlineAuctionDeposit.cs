namespace TaxDeed.Domain.Entities.Custom.OnlineAuction
{
    using System.Xml.Serialization;

    /// <summary>
    /// The online auction deposit data.
    /// </summary>
    [XmlRoot("TaxdeedDeposit")]
    public class OnlineAuctionDeposit
    {
        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Gets or sets the pay type.
        /// </summary>
        public string PayType { get; set; }

        /// <summary>
        /// Gets or sets the auth code.
        /// </summary>
        public string AuthNum { get; set; }

        /// <summary>
        /// Gets or sets the bidder number.
        /// </summary>
        public string BidderNumber { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the street.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the zip.
        /// </summary>
        public string Zip { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The bidder info.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string BidderInfo()
        {
            // A null Name becomes empty. A null BidderNumber shows as "()". Example: " Bidder:
            // Smith (123) ".
            return " Bidder: " + this.Name.NullSafeTrim() + " (" + this.BidderNumber + ") ";
        }

        #region Replica paymentdata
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
            // The root name "TaxdeedDeposit" matches XmlRoot, and load uses the same name, so
            // saved files read back correctly.
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.SerializeResponse(this, this.GetType(), "TaxdeedDeposit");
        }

        /// <summary>
        /// The temp file is copied onto the target, replacing it if it already exists.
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

        /// <summary>
        /// Expects the root element TaxdeedDeposit, which is case-sensitive.
        /// </summary>
        public static OnlineAuctionDeposit LoadXML(string xml)
        {
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionDeposit>(xml, "TaxdeedDeposit");
        }

        public static OnlineAuctionDeposit LoadXMLFromFile(string file)
        {
            var xml = System.IO.File.ReadAllText(file);
            return TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Serializer.DeserializeResponse<OnlineAuctionDeposit>(xml, "TaxdeedDeposit");
        }
        #endregion
     }
}
