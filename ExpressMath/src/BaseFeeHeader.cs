using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace ExpressMath
{
    /// <summary>
    /// Base Implementation of IFeeHeader Class
    /// </summary>
    public class BaseFeeHeader : IFeeHeader
    {
        /// <summary>
        /// Constructor for BaseFeeHeader
        /// </summary>
        public BaseFeeHeader()
        {
            // The log starts empty so CalcLog returns an empty string, not null, on a new header.
            this.CalcLogBuilder = new StringBuilder();
        }
        /// <summary>
        /// Total amount of fee
        /// </summary>
        public decimal TotalAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Total amount to be disbursed
        /// </summary>
        public decimal DisburseAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Total amount to be paid in Receipt 
        /// </summary>
        public decimal ReceiptAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Calculation Log to track all calculations
        /// </summary>
        public string CalcLog
        {
            get
            {
                // The log is rebuilt as a string on each get, so appends through CalcLogBuilder
                // are visible here straight away.
                return CalcLogBuilder.ToString();
            }
            set
            {
                // A set swaps in a new builder, so appends through a previously obtained
                // CalcLogBuilder reference are lost. A null value gives an empty log.
                CalcLogBuilder = new StringBuilder(value);
            }
        }
        /// <summary>
        /// Calculation Log Builder
        /// </summary>
        public StringBuilder CalcLogBuilder
        {
            get;
            set;
        }
        /// <summary>
        /// Description of the Fee
        /// </summary>
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// List of FeeDetails
        /// </summary>
        public List<IFeeDetail> FeeDetails { get; set; }
        /// <summary>
        /// IEnumerable of FeeDetails
        /// </summary>
        public IEnumerable<IFeeDetail> FeeDetailLines { get { return FeeDetails.ToList<IFeeDetail>(); } }
        /// <summary>
        /// Fee Multiplier
        /// </summary>
        public decimal FeeMultipler
        {
            get;
            set;
        }
    }
}
