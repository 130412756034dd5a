using System.Text;

namespace ExpressMath
{
    /// <summary>
    /// BaseFeeDetail is an implementation of IFeeDetail Interface and contains all the properties and methods needed for calculation
    /// </summary>
    public class BaseFeeDetail : IFeeDetail
    {
        /// <summary>
        /// Constructor for BaseFeeDetail class
        /// </summary>
        public BaseFeeDetail()
        {
            // The builder starts empty so CalculationDetail reads as an empty string, not null,
            // before any detail is appended.
            CalculationDetailBuilder = new StringBuilder();
        }

        /// <summary>
        /// Variable Name 
        /// </summary>
        public string VariableName
        {
            get;
            set;
        }
        /// <summary>
        /// Base Value to calculate the fee
        /// </summary>
        public decimal BaseValue
        {
            get;
            set;
        }
        /// <summary>
        /// Date Variable for using the calculation
        /// </summary>
        public System.DateTime DateVariable
        {
            get;
            set;
        }
        /// <summary>
        /// Formula used to calculate the fee
        /// </summary>
        public string FormulaFunction
        {
            get;
            set;
        }
        /// <summary>
        /// Method used to calculate the fee
        /// </summary>
        public string CalcBasedOn
        {
            get;
            set;
        }

        /// <summary>
        /// Type of Variable
        /// </summary>
        public FeeVariableType VariableType
        {
            get;
            set;
        }
        /// <summary>
        /// Calculated Amount using the FormulaFunction and Base Value
        /// </summary>
        public decimal CalculatedAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Overriden Amount
        /// </summary>
        public decimal OverridenAmount
        {
            get;
            set;
        }
        /// <summary>
        /// If set to true, use OvveridenAmount otherwise use CalculatedAmount as fee
        /// </summary>
        public bool Overriden
        {
            // The property only stores the flag. Choosing between OverridenAmount and
            // CalculatedAmount is left to the code that reads these values.
            get;
            set;
        }
        /// <summary>
        /// Specifies the minimum amount that can be assigned to fee 
        /// </summary>
        public decimal MinAmount
        {
            // Both limits default to zero and nothing here checks them against the amounts, so
            // applying them depends on the caller.
            get;
            set;
        }
        /// <summary>
        /// Specifies the maximum amount that can be assigned to fee 
        /// </summary>
        public decimal MaxAmount
        {
            get;
            set;
        }
        /// <summary>
        /// Specifies if the fee should be added to total fees
        /// </summary>
        public bool AddToTotal
        {
            get;
            set;
        }
        /// <summary>
        /// Specifies if the fee should be paid at the time of disbursement of loan
        /// </summary>
        public bool Disburse
        {
            get;
            set;
        }
        /// <summary>
        /// Specifies if the fee should be shown to user
        /// </summary>
        public bool ShowToUser
        {
            get;
            set;
        }

        /// <summary>
        /// Calculation detail 
        /// </summary>
        public string CalculationDetail
        {
            get
            {
                // This reads the builder on every get, so text appended through
                // CalculationDetailBuilder shows up here without a separate refresh.
                return CalculationDetailBuilder.ToString();
            }
            set
            {
                // A set replaces the builder, so a reference to the old builder held elsewhere no
                // longer feeds this property. A null value gives an empty builder.
                CalculationDetailBuilder = new StringBuilder(value);
            }
        }

        /// <summary>
        /// The relative display (important to be homogenous within the columns of display, table-layout)
        /// </summary>
        public int DisplayOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Calculation detail builder
        /// </summary>
        public StringBuilder CalculationDetailBuilder
        {
            get;
            // This setter takes any builder, including null, and CalculationDetail then throws on
            // get until a builder is assigned again.
            set;
        }
    }
}
