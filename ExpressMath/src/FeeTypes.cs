/*
 * Defines the shapes the calculator works on: a header holding detail lines, each a named numeric
 * or date variable with its amounts, flags and log text.
 */
using System;
using System.Text;

namespace ExpressMath
{
    public enum FeeVariableType
    {
        NumericVariable = 0,
        DateVariable = 1,
    }

    public interface IFeeDetail
    {
        string VariableName { get; }
        decimal BaseValue { get; set; }
        DateTime DateVariable { get; set; }
        string FormulaFunction { get; }
        string CalcBasedOn { get; }
        FeeVariableType VariableType { get; }
        /// <summary>
        /// Set by the calculator on each run, even for overridden lines.
        /// </summary>
        decimal CalculatedAmount { get; set; }
        decimal OverridenAmount { get; set; } // used instead of calc for receipt
        /// <summary>
        /// When true, the per-line calculation keeps OverridenAmount as set; only the penny
        /// adjustment may still change it.
        /// </summary>
        bool Overriden { get; set; }
        decimal MinAmount { get; }
        decimal MaxAmount { get; }
        bool AddToTotal { get; }
        bool Disburse { get; } // count to Fee Global Disburse
        bool ShowToUser { get; } // count to Fee Global Receipt
        int DisplayOrder { get; }
        string CalculationDetail { get; set; }
        StringBuilder CalculationDetailBuilder { get; set; }
    }

    public interface IFeeHeader
    {
        string Description { get; }
        string CalcLog { get; set; } // detail of calcs
        StringBuilder CalcLogBuilder { get; set; }
        decimal TotalAmount { get; set; }
        decimal DisburseAmount { get; set; }
        decimal ReceiptAmount { get; set; }
        System.Collections.Generic.IEnumerable<IFeeDetail> FeeDetailLines { get; }
    }
}
