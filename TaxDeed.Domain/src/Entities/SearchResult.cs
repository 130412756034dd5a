/*
 * Holds one case row returned by a search, plus bid details for that row, in a form ready for data
 * binding. Only the bidder properties and Selected raise PropertyChanged; the case columns are
 * plain auto-properties that change silently. Read-only members reformat stored values:
 * "~~"-separated text becomes multiline or comma lists, and dates and the base bid become display
 * strings. Surplus decides from WebSearch, SearchType and StatusProgramControl whether
 * LedgerSurplus is shown or 0 is shown instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ExpressMath;

namespace TaxDeed.Domain.Entities
{
    public class SearchResult : INotifyPropertyChanged
    {
        #region bidder info

        /// <summary>
        /// Bidder amounts start at zero. Each bidder setter raises PropertyChanged with its own
        /// property name on every assignment, even when the value is unchanged.
        /// </summary>
        private decimal _bidderBid = 0M;
        public decimal BidderBid 
        { 
            get
            {
                return _bidderBid;
            }
            set
            {
                _bidderBid = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderBid"));
                }
            }
        }


        private decimal _bidderDeposit = 0M;
        public decimal BidderDeposit
        {
            get
            {
                return _bidderDeposit;
            }
            set
            {
                _bidderDeposit = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderDeposit"));
                }
            }
        }

        private string _bidderName;
        public string BidderName 
        {
            get
            {
                return _bidderName;
            }
            set
            {
                _bidderName = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderName"));
                }
            }
        }

        private string _bidderPhone;
        public string BidderPhone 
        {
            get
            {
                return _bidderPhone;
            }
            set
            {
                _bidderPhone = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderPhone"));
                }
            }
        }

        private string _bidderAddress1;
        public string BidderAddress1 
        {
            get
            {
                return _bidderAddress1;
            }
            set
            {
                _bidderAddress1 = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderAddress1"));
                }
            }
        }

        private string _bidderAddress2;
        public string BidderAddress2 
        {
            get
            {
                return _bidderAddress2;
            }
            set
            {
                _bidderAddress2 = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderAddress2"));
                }
            }
        }


        private string _bidderCity;
        public string BidderCity
        {
            get
            {
                return _bidderCity;
            }
            set
            {
                _bidderCity = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderCity"));
                }
            }
        }


        private string _bidderState;
        public string BidderState
        {
            get
            {
                return _bidderState;
            }
            set
            {
                _bidderState = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderState"));
                }
            }
        }

        private string _bidderZip;
        public string BidderZip
        {
            get
            {
                return _bidderZip;
            }
            set
            {
                _bidderZip = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("BidderZip"));
                }
            }
        }
        #endregion

        /// <summary>
        /// Integer flag; Surplus treats exactly 1 as a web search and any other value as not.
        /// </summary>
        public int WebSearch { get; set; }
        public long CaseId { get; set; }
        public string Applicant { get; set; }
        public string CaseNumber { get; set; }
        public string CertificateNumber { get; set; }
        public string TaxCollectorNumber { get; set; }
        public string ParcelID { get; set; }

        public DateTime? SaleDate { get; set; }
        public DateTime? CreateDate { get; set; }
        public string Status { get; set; }
        public decimal BaseBid { get; set; }
        public decimal OpeningBid { get; set; }
        public decimal BidCredit { get; set; }
        public decimal HighBid { get; set; }
        public decimal LedgerSurplus { get; set; }
        public decimal SurplusFundsToDisburse { get; set; }
        public decimal SurplusFees { get; set; }
        public decimal SurplusRemaining { get; set; }
        public decimal SurplusDisbursed { get; set; }
        /// <summary>
        /// PropertyOwners, Notes, Tasks and Claims are reformatted by the ML and CM members below,
        /// which split on "~~".
        /// </summary>
        public string PropertyOwners { get; set; }
        public string StatusProgramControl { get; set; }
        public string SearchType { get; set; }

        public string Notes { get; set; }
        public string Tasks { get; set; }
        public string Claims { get; set; }
        public bool CountyHeld { get; set; }

        /// <summary>
        /// "X" when CountyHeld is true, otherwise "", for a grid column.
        /// </summary>
        public string IsCountyHeld
        {
            get
            {
                return CountyHeld ? "X" : "";
            }
        }

        /// <summary>
        /// Turns each "~~" into a line break, then strips leading "~". For example "~A~~B" becomes
        /// "A" and "B" on two lines. "~~A~~B" keeps a leading line break, because that pair is
        /// replaced before the trim.
        /// </summary>
        public string PropertyOwnersML
        {
            get
            {
                return PropertyOwners.NullSafeTrim().Replace("~~", "\r\n").TrimStart('~');
            }
        }

        public string NotesML
        {
            get
            {
                return Notes.NullSafeTrim().Replace("~~", "\r\n").TrimStart('~');
            }
        }

        public string TasksML
        {
            get
            {
                return Tasks.NullSafeTrim().Replace("~~", "\r\n").TrimStart('~');
            }
        }

        public string ClaimsML
        {
            get
            {
                return Claims.NullSafeTrim().Replace("~~", "\r\n").TrimStart('~');
            }
        }

        

        /// <summary>
        /// Same split as the ML members, but joined with ", ". For example "A~~B" becomes "A, B",
        /// and a single leading "~" is dropped.
        /// </summary>
        public string PropertyOwnersCM
        {
            get
            {
                return PropertyOwners.NullSafeTrim().Replace("~~", ", ").TrimStart('~');
            }
        }

        public string NotesCM
        {
            get
            {
                return Notes.NullSafeTrim().Replace("~~", ", ").TrimStart('~');
            }
        }

        public string TasksCM
        {
            get
            {
                return Tasks.NullSafeTrim().Replace("~~", ", ").TrimStart('~');
            }
        }

        public string ClaimsCM
        {
            get
            {
                return Claims.NullSafeTrim().Replace("~~", ", ").TrimStart('~');
            }
        }

        


        /// <summary>
        /// When WebSearch is not 1, LedgerSurplus is returned as it is.
        /// </summary>
        public decimal Surplus
        {
            get
            {
                if (WebSearch != 1)
                {
                    return LedgerSurplus;
                }
                else
                {
                    // For a web search, LedgerSurplus is shown only when SearchType equals the
                    // Surplus or NonZeroLedger enum name, or StatusProgramControl's CompareValue
                    // is "sold". Otherwise the result is 0. For example a web result with
                    // LedgerSurplus 250, any other search type and a status other than sold shows
                    // 0.
                    if (SearchType == SearchTypeEnum.Surplus.ToString() || SearchType == SearchTypeEnum.NonZeroLedger.ToString()
                        || this.StatusProgramControl.CompareValue() == "sold"
                        )
                    {
                        return LedgerSurplus;
                    }
                }
                return 0M;
            }
            // The setter discards assigned values; the getter recomputes from the fields above on
            // every read.
            set
            {
            }
        }

        #region display formatted
        /// <summary>
        /// Empty for a null SaleDate, otherwise month/day/year. The MinValue fallback is never
        /// reached because HasValue is checked first.
        /// </summary>
        public string SaleDateFormatted
        {
            get
            {
                if (!SaleDate.HasValue)
                    return "";
                return SaleDate.GetValueOrDefault(DateTime.MinValue).ToString("MM/dd/yyyy");
            }
        }

        /// <summary>
        /// Same rule as SaleDateFormatted, applied to CreateDate.
        /// </summary>
        public string CreateDateFormatted
        {
            get
            {
                if (!CreateDate.HasValue)
                    return "";

                return CreateDate.GetValueOrDefault(DateTime.MinValue).ToString("MM/dd/yyyy");
            }
        }

        public string BaseBidFormatted
        {
            get
            {
                // The "c" format writes a currency amount using the current culture.
                return BaseBid.ToString("c");
            }
        }

        private bool _selected;
        /// <summary>
        /// Grid checkbox state; its setter raises PropertyChanged in the same way as the bidder
        /// fields.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
                }
            }
        }

        /// <summary>
        /// Raised only by the bidder setters and Selected.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public SearchResult()
        {
        }
        #endregion
    }
}
