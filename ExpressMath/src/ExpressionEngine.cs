/*
 * Evaluates text formulas to a decimal result by rewriting the formula string in stages. Braced
 * variable names are swapped for values from a table of fee details. Named functions such as date
 * differences, max/min, ceilings, rounding, factorial and reflected System.Math calls are then
 * replaced by their results, and the remaining arithmetic is reduced in place. Calculate drives
 * the pipeline, resolving the innermost bracket pair first and handing each bracket-free piece to
 * CalculateChunk, which applies ^, then * / %, then + - from left to right. Arguments and variable
 * formulas that need evaluation re-enter Calculate recursively, writing into the same log, which
 * is also raised through the CalcPass event; rounding settings live in static members shared by
 * all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

namespace ExpressMath
{
    /// <summary>
    /// Each instance owns its variable table and its log; the default decimal places and the
    /// tie-breaking rule are static, so changing them through one instance affects every other.
    /// </summary>
    public class ExpressionEngine
    {
        #region Events
        /// <summary>
        /// Handler type for CalcPass; it receives exactly the text that is appended to the log.
        /// </summary>
        public delegate void CalcPassHandler(string message);
        /// <summary>
        /// Raised synchronously from UpdateLog for each log entry, so a handler sees evaluation
        /// steps as they happen, and any exception it throws surfaces from the Calculate call in
        /// progress.
        /// </summary>
        public event CalcPassHandler CalcPass;
        #endregion


        #region Properties
        /// <summary>
        /// Returns the accumulated log text, one entry per line; it keeps growing across Calculate
        /// calls until ClearLog is called.
        /// </summary>
        public string Log
        {
            get
            {
                return _log.ToString();
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Starts with an empty variable table that uses the dictionary's default case-sensitive
        /// key comparer; lookups uppercase the name, so keys must be stored in upper case to be
        /// found. Because DefaultRoundingDecimalPlaces is static, constructing any engine sets it
        /// back to 2 for every instance.
        /// </summary>
        public ExpressionEngine()
        {
            Variables = new Dictionary<string, List<IFeeDetail>>();
            DefaultRoundingDecimalPlaces = 2;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Replaces the builder rather than appending to it, so the next entry starts without a
        /// leading line break.
        /// </summary>
        public void ClearLog()
        {
            _log = new StringBuilder("");
        }
        #endregion


        #region Private Methods
        private void UpdateLog(string message)
        {
            // Adds a line break only when an entry already exists, so the log never begins with an
            // empty line.
            if (_log.Length != 0) _log.AppendLine();
            _log.Append(message);

            // The null check is needed because an event with no subscribers is null; handlers run
            // after the text has been stored.
            if (CalcPass != null) CalcPass(message);
        }
        #endregion


        #region Calculate Methods
        /// <summary>
        /// Reduces a formula to a decimal in fixed stages: braced variables, named functions, space
        /// removal, sign and implicit-multiplication rewrites, innermost parentheses, then the
        /// bracket-free remainder. When roundResult is true, the result is rounded to
        /// DefaultRoundingDecimalPlaces under RoundingRule. Function arguments and variable
        /// formulas call this method recursively. Malformed text surfaces as an Exception whose
        /// message carries the formula as it stood when evaluation failed.
        /// </summary>
        public decimal Calculate(string data, bool roundResult = false)
        {
            UpdateLog(data + "  Original");
            // Variables are replaced first so that their values, including date text and nested
            // formula results, can feed the function arguments that are replaced next.
            string res = ReplaceVariables(data);
            UpdateLog(res + "  After Replace Variables");

            res = ReplaceFunctions(res);
            UpdateLog(res + "  After Replace Functions");

            // Spaces are removed only after function replacement, because date text from variables
            // and DATEADD can contain spaces, such as the one before its time part, and the date
            // parsers need that text intact.
            res = res.Replace(" ", "");
            UpdateLog(res + "  After Trim Spaces");

            // (2) parenthesis
            int leftParanIndex = -1;
            int rightParanIndex = -1;
            string resultCalc = "";
            string chunk = "";


            #region Remove unnecessary parenthesis
            // Turns a negated group into a multiplication by -1. For -(2+3) the text becomes
            // -1*(2+3); the bracket reduces to 5, and in the * pass the left scan absorbs the
            // leading '-' into the operand -1, giving -5. Inside a longer formula such as 5-(2),
            // the product -2 is written back as 5+-2, and the + pass yields 3.
            res = res.Replace("-(", "-1*(");
            UpdateLog(res + "  After -( to -1*(");

            // Adjacent groups are treated as multiplication, so (2)(3) becomes (2)*(3) and
            // evaluates to 6.
            res = res.Replace(")(", ")*(");
            UpdateLog(res + "  After )( to )*(");
            #endregion


            // Taking the first ')' and the last '(' before it selects an innermost pair, which
            // holds no other brackets. For 2*(3+(4-1)) that pair encloses 4-1.
            rightParanIndex = res.IndexOf(")");
            if (rightParanIndex == -1)
            {
                // With no ')' at all, any '(' found here makes the loop below skip, and the
                // unmatched check after it throws.
                leftParanIndex = res.LastIndexOf("(");
            }
            else
            {
                leftParanIndex = res.LastIndexOf("(", rightParanIndex);
            }


            // loop though the string and solve all parenthesis one at a time
            while (leftParanIndex > -1 && rightParanIndex > -1)
            {
                // The text strictly between the brackets is evaluated on its own, and its result
                // replaces the whole bracketed span, brackets included. Tracing 2*(3+(4-1)): 4-1
                // gives 3, leaving 2*(3+3); that gives 6, leaving 2*6, which the final chunk pass
                // turns into 12.
                chunk = res.Substring(leftParanIndex + 1, rightParanIndex - leftParanIndex - 1);
                resultCalc = CalculateChunk(chunk, "  Parenthesis: (" + chunk + ")");
                // The three branches splice the result in place for a pair at the start, at the
                // end, or in the middle of the text.
                if (leftParanIndex == 0)
                {
                    res = resultCalc + res.Substring(rightParanIndex + 1);
                }
                else
                {
                    if (rightParanIndex == res.Length - 1)
                    {
                        res = res.Substring(0, leftParanIndex) + resultCalc;
                    }
                    else
                    {
                        res = res.Substring(0, leftParanIndex) + resultCalc + res.Substring(rightParanIndex + 1);
                    }
                }

                UpdateLog(res + "  Parenthesis: (" + chunk + ") =" + resultCalc);

                // Positions are searched again from scratch because the splice changes the
                // string's length and indexes.
                rightParanIndex = res.IndexOf(")");
                if (rightParanIndex == -1)
                {
                    leftParanIndex = res.LastIndexOf("(");
                }
                else
                {
                    leftParanIndex = res.LastIndexOf("(", rightParanIndex);
                }
            }

            // handle some exceptions
            if (leftParanIndex > -1) throw new Exception("Bad Formula ( is missing ): " + res);
            // Leftovers after the loop mean unbalanced brackets: a '(' with no ')' after it, or a
            // ')' with no '(' before it.
            if (rightParanIndex > -1) throw new Exception("Bad Formula } is missing {: " + res);


            // The remaining text has no brackets and is reduced with an empty context label.
            res = CalculateChunk(res, "");

            if (roundResult)
            {
                // Convert.ToDecimal parses with the current culture, the same culture
                // CalculateChunk uses when writing its results as text.
                decimal originalValue = Convert.ToDecimal(res);
                decimal returnValue = RoundData(originalValue, DefaultRoundingDecimalPlaces);
                UpdateLog("Rounding: " + originalValue.ToString() + " to " + DefaultRoundingDecimalPlaces.ToString() + " decimal places = " + returnValue.ToString());

                return returnValue;
            }
            else
            {
                // Text that does not parse as a decimal, such as an empty formula or leftover
                // letters, makes Convert.ToDecimal throw a FormatException here.
                return Convert.ToDecimal(res);
            }


        }

        /// <summary>
        /// Reduces bracket-free arithmetic by repeatedly finding an operator, reading the number on
        /// each side, computing the result and splicing it back into the string, until no operator
        /// of the current class remains. Classes run in precedence order, and within a class the
        /// leftmost operator is taken first, so 10-4+1 gives 7. A '+' or '-' directly before a
        /// number is read as its sign. The info text is appended to each log entry to show which
        /// bracket is being reduced.
        /// </summary>
        private string CalculateChunk(string data, string info)
        {
            string res = data;
            string character = "";
            string rightOperand = "";
            string leftOperand = "";
            // Each entry names the primary operator of a precedence class: ^ alone, * together
            // with / and %, and + together with -. Exponents are therefore taken left to right, so
            // 2^3^2 gives 8^2 = 64.
            string[] operatorClasses = new string[] { "^", "*", "+" };
            string opCurr = "";
            string opChar = "";
            int opIndex = -1;
            decimal subResult = 0;
            int leftNumIndex = -1;
            int rightNumIndex = -1;
            string subResString = "";
            int otherOpIndex = -1;

            // handle the operators in proper order
            for (int i = 0; i < operatorClasses.Length; i++)
            {
                opCurr = operatorClasses[i];
                opChar = opCurr;
                opIndex = res.IndexOf(opChar);

                // correct for a "-" for a subtraction, not a negative sign
                if (opIndex == 0
                && (GetTypeOfItem(res) == eTypeOfItem.Add
                || GetTypeOfItem(res) == eTypeOfItem.Subtract))
                {
                    // A '+' at position 0 is the sign of the first number, not an operator, so the
                    // search resumes from position 1.
                    opIndex = res.IndexOf(opCurr, 1);
                }


                #region Check for duplicate classes of operators: / and * or - and +
                // Within a class, the peer operator wins when it appears earlier. So 8/2*3 divides
                // first (4*3 = 12), and 7%4*2 takes the modulus first (3*2 = 6).
                otherOpIndex = -1;
                if (opChar == "*")
                {
                    otherOpIndex = res.IndexOf("/");
                    if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                    {
                        opCurr = "/";
                        opIndex = otherOpIndex;
                    }
                }
                if (opChar == "*")
                {
                    otherOpIndex = res.IndexOf("%");
                    if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                    {
                        opCurr = "%";
                        opIndex = otherOpIndex;
                    }
                }
                if (opChar == "+")
                {
                    otherOpIndex = res.IndexOf("-");
                    // A '-' at position 0 is the sign of the first number, so the search for
                    // subtraction resumes from position 1; for -5-2 the operator found is the
                    // second '-', and the result is -7.
                    if (otherOpIndex == 0)
                    {
                        otherOpIndex = res.IndexOf("-", 1);
                    }
                    if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                    {
                        opCurr = "-";
                        opIndex = otherOpIndex;
                    }
                }
                #endregion


                // Each pass rewrites one operation; the loop stops when the class has no operator
                // left apart from a leading sign.
                while (opIndex > -1)
                {
                    // this is the left operand
                    leftOperand = "";
                    // leftNumIndex marks where the replaced span starts, and it stays 0 when the
                    // left operand reaches the start of the text.
                    leftNumIndex = 0;

                    // Scans backwards over digits, '.' and ',' to collect the left operand.
                    for (int i2 = opIndex - 1; i2 >= 0; i2--)
                    {
                        character = res.Substring(i2, 1);

                        if (GetTypeOfItem(character) == eTypeOfItem.Number)
                        {
                            leftOperand = character + leftOperand;
                        }
                        else
                        {
                            // An operator with nothing numeric directly before it, as in 2**3, is
                            // rejected.
                            if (leftOperand == "") throw new Exception("Bad Formula Operator missing left: " + res);

                            if (GetTypeOfItem(character) == eTypeOfItem.Add
                            || GetTypeOfItem(character) == eTypeOfItem.Subtract)
                            {
                                // A '+' or '-' before the number is taken into the operand and
                                // into the span being replaced. In 3-2*4 the product uses -2,
                                // giving -8; the splice below writes 3+-8, which the + pass
                                // reduces to -5.
                                leftOperand = character + leftOperand;
                                leftNumIndex = i2;
                                break;
                            }
                            else
                            {
                                if (i2 == 0) throw new Exception("Bad Formula Operator Left Order: " + res);
                                // Another operator ends the operand, which then starts just after
                                // it. When that operator is the first character, as in ^2*3, the
                                // formula is rejected instead.
                                leftNumIndex = i2 + 1;
                                break;
                            }
                        }
                    }


                    // this is the right operand
                    rightOperand = "";
                    // rightNumIndex defaults to the last index, so an operand that runs to the end
                    // of the text is replaced in full.
                    rightNumIndex = res.Length - 1;
                    // Scans forwards, collecting the right operand until a non-number follows at
                    // least one character of it.
                    for (int i2 = opIndex + 1; i2 < res.Length; i2++)
                    {
                        character = res.Substring(i2, 1);
                        if (GetTypeOfItem(character) == eTypeOfItem.Number)
                        {
                            rightOperand += character;
                        }
                        else
                        {
                            if (rightOperand == "")
                            {
                                if (GetTypeOfItem(character) == eTypeOfItem.Add
                                || GetTypeOfItem(character) == eTypeOfItem.Subtract)
                                {
                                    // A sign directly after the operator belongs to the right
                                    // operand, so 2*-3 multiplies by -3; any other symbol in that
                                    // position is rejected.
                                    rightOperand = character;
                                }
                                else
                                {
                                    throw new Exception("Bad Formula Operator Right Order: " + res);
                                }
                            }
                            else
                            {
                                rightNumIndex = i2 - 1;
                                break;
                            }
                        }
                    }

                    // handle the bad formulas
                    if (leftOperand != "" && rightOperand != "")
                    {
                        // Both operands are parsed under the current culture; a lone sign, or text
                        // like 1.2.3, fails here.
                        if (!IsNumeric(leftOperand)) throw new Exception("Bad Formula Left Not Number: " + res);
                        if (!IsNumeric(rightOperand)) throw new Exception("Bad Formula Right Not Number: " + res);

                        switch (GetTypeOfItem(opCurr))
                        {
                            case eTypeOfItem.Modulus: subResult = Convert.ToDecimal(leftOperand) % Convert.ToDecimal(rightOperand); break;
                            // Exponentiation goes through double, so the result carries only
                            // double precision. A result outside the decimal range, or NaN, makes
                            // Convert.ToDecimal throw an OverflowException.
                            case eTypeOfItem.Exponent: subResult = Convert.ToDecimal(Math.Pow(Convert.ToDouble(leftOperand), Convert.ToDouble(rightOperand))); break;
                            case eTypeOfItem.Multiply: subResult = Convert.ToDecimal(leftOperand) * Convert.ToDecimal(rightOperand); break;
                            // Division by zero yields 0 instead of throwing, so 5/0 reduces to 0.
                            case eTypeOfItem.Divide: subResult = Convert.ToDouble(rightOperand) == 0 ? 0.0m : Convert.ToDecimal(leftOperand) / Convert.ToDecimal(rightOperand); break;
                            case eTypeOfItem.Add: subResult = Convert.ToDecimal(leftOperand) + Convert.ToDecimal(rightOperand); break;
                            case eTypeOfItem.Subtract: subResult = Convert.ToDecimal(leftOperand) - Convert.ToDecimal(rightOperand); break;
                            case eTypeOfItem.Unknown: throw new Exception("Bad Formula Operator Unknown: " + res);
                        }

                        // The result text comes from decimal.ToString under the current culture
                        // and is read back by later passes.
                        subResString = subResult.ToString();

                        // An operation starting at position 0 replaces everything up to the end of
                        // its right operand.
                        if (leftNumIndex == 0)
                        {
                            res = subResString + res.Substring(rightNumIndex + 1);
                        }
                        else
                        {
                            string charBefore = "";
                            charBefore = res.Substring(leftNumIndex - 1, 1);
                            // When the character before the replaced span is a digit, a '+' is
                            // inserted to keep the two numbers apart. For 5+2*3 the span +2*3 is
                            // replaced by 6; without the inserted '+' the text would read 56, but
                            // with it the text reads 5+6, and the + pass gives 11.
                            if (GetTypeOfItem(charBefore) == eTypeOfItem.Number)
                            {
                                subResString = "+" + subResString;
                            }
                            if (rightNumIndex == res.Length - 1)
                            {
                                res = res.Substring(0, leftNumIndex) + subResString;
                            }
                            else
                            {
                                res = res.Substring(0, leftNumIndex) + subResString + res.Substring(rightNumIndex + 1);
                            }
                        }
                    }
                    else
                    {
                        // An operator missing its operand on either side is rejected here.
                        if (leftOperand != "") throw new Exception("Bad Formula Operator Right Not Found: " + res);
                        if (rightOperand != "") throw new Exception("Bad Formula Operator Left Not Found: " + res);
                    }

                    // Each entry shows the rewritten text, the operation just performed and the
                    // bracket context from info.
                    UpdateLog(res + "  Operator: " + leftOperand + opCurr + rightOperand + "=" + subResString + "    " + info);

                    // get the new indexes
                    opCurr = opChar;
                    // opCurr is reset to the class's primary operator so the peer checks below can
                    // choose again on the rewritten text.
                    opIndex = res.IndexOf(opChar);

                    // correct for a "-" for a subtraction, not a negative sign
                    if (opIndex == 0
                    && (GetTypeOfItem(res) == eTypeOfItem.Add
                    || GetTypeOfItem(res) == eTypeOfItem.Subtract))
                    {
                        opIndex = res.IndexOf(opCurr, 1);
                    }


                    #region Check for duplicate classes of operators: / and * or - and +
                    // This is the same peer selection as before the loop, applied to the rewritten
                    // text.
                    otherOpIndex = -1;
                    if (opChar == "*")
                    {
                        otherOpIndex = res.IndexOf("/");
                        if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                        {
                            opCurr = "/";
                            opIndex = otherOpIndex;
                        }
                    }
                    if (opChar == "*")
                    {
                        otherOpIndex = res.IndexOf("%");
                        if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                        {
                            opCurr = "%";
                            opIndex = otherOpIndex;
                        }
                    }
                    if (opChar == "+")
                    {
                        otherOpIndex = res.IndexOf("-");
                        if (otherOpIndex == 0)
                        {
                            otherOpIndex = res.IndexOf("-", 1);
                        }
                        if (otherOpIndex > -1 && (otherOpIndex < opIndex || opIndex == -1))
                        {
                            opCurr = "-";
                            opIndex = otherOpIndex;
                        }
                    }
                    #endregion
                }
            }


            // Any text that is neither an operator nor a number is left in place, for Calculate's
            // final conversion to reject.
            return res;
        }

        /// <summary>
        /// Classifies a token by its first character only, so GetTypeOfItem(res) on a whole formula
        /// reports the kind of its leading character; an empty string makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private eTypeOfItem GetTypeOfItem(string dataPiece)
        {
            switch (dataPiece.Substring(0, 1))
            {
                case "(":
                case ")": return eTypeOfItem.Parenthesis;
                case "^": return eTypeOfItem.Exponent;
                case "%": return eTypeOfItem.Modulus;
                case "*": return eTypeOfItem.Multiply;
                case "/": return eTypeOfItem.Divide;
                case "+": return eTypeOfItem.Add;
                case "-": return eTypeOfItem.Subtract;
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                case ".":
                // ',' counts as a digit, so an amount with group separators such as 1,000 is read
                // as one operand and left to decimal parsing under the current culture.
                case ","://Money
                    return eTypeOfItem.Number;
                default: return eTypeOfItem.Unknown;
            }
        }
        #endregion


        #region Replace Functions
        /// <summary>
        /// Rewrites each supported function call in place with its result, handling one function
        /// name at a time in a fixed order until no occurrence of that name remains. The order
        /// matters: DATEADD results can serve as arguments of the later date differences, and
        /// CEILINGPER100 must go before CEILING, whose search would otherwise match inside it. Each
        /// call spans from the start of its name to the first ')' after its '(', and arguments are
        /// split on commas. Arguments therefore cannot contain brackets or commas of their own; an
        /// argument such as 2+3 is instead evaluated through a nested Calculate call.
        /// </summary>
        private string ReplaceFunctions(string data)
        {
            string res = data;
            int funcIndex = -1;

            #region DateAdd(DateVal,Days)
            //Override
            //DateAdd(10/30/15,5) = 11/05/15
            funcIndex = res.IndexOf("DATEADD", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                // The search for '(' starts at the name, so any text between the name and its
                // bracket is replaced together with the call.
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula DateAdd missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula DateAdd does not have 2 values: " + res);
                // Only the first argument is checked as a date; the second is a day count and may
                // be an expression.
                if (!IsDate(arguments[0])) throw new Exception("Bad Formula DateAdd Date1 not valid: " + res);
                if (!IsNumeric(arguments[1]))
                {
                    // A non-numeric count is evaluated as a formula of its own, which adds its
                    // steps to the same log.
                    arguments[1] = Calculate(arguments[1]).ToString();
                    if (!IsNumeric(arguments[1])) throw new Exception("Bad Formula DateAdd 2nd Param not valid: " + res);
                }

                // A date equal to DateTime.MinValue produces 0 instead of a date.
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    DateTime newDate = (Convert.ToDateTime(arguments[0])).AddDays(Convert.ToDouble(arguments[1]));
                    // The result is the date with a zero time part, formatted by DateTime.ToString
                    // under the current culture; it parses back as a date for the date functions
                    // but is not a number for arithmetic.
                    finalSTR = newDate.Date.ToString();
                }

                // The replaced span runs from the function name through its ')'; the three
                // branches cover a call at the start, at the end, or in the middle of the text.
                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                // Searching again from the start finds the next call, because the current one no
                // longer exists in the text.
                funcIndex = res.IndexOf("DATEADD", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region DateDiff(DateVal1,DateVal2)
            //Override
            //DateDiff(10/30/15,11/05/15) = 6
            funcIndex = res.IndexOf("DATEDIFF", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula DateDiff missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula DateDiff does not have 2 values: " + res);
                // An argument that does not parse as a date is replaced by the text of
                // DateTime.MinValue, which the check below turns into a result of 0.
                if (!IsDate(arguments[0])) arguments[0] = DateTime.MinValue.ToString();
                if (!IsDate(arguments[1])) arguments[1] = DateTime.MinValue.ToString();
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue
                    || Convert.ToDateTime(arguments[1]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    // The result is the number of whole days from the first argument to the
                    // second, negative when the second is earlier; TimeSpan.Days drops any partial
                    // day.
                    finalSTR = ((Convert.ToDateTime(arguments[1])).Subtract(Convert.ToDateTime(arguments[0]))).Days.ToString();
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("DATEDIFF", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region CalendarMonths(DueDate,PayoffDate) - DO NOT USE.  IT IS WRONG
            //Override
            //CalendarMonths(DueDate,PayoffDate) - DO NOT USE IT IS WRONG
            funcIndex = res.IndexOf("CALENDARMONTHS", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula CalendarMonths missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula CalendarMonths does not have 2 values: " + res);
                if (!IsDate(arguments[0])) arguments[0] = DateTime.MinValue.ToString();
                if (!IsDate(arguments[1])) arguments[1] = DateTime.MinValue.ToString();
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue
                    || Convert.ToDateTime(arguments[1]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    // When the second date is not at least one full day after the first, the
                    // result is 0.
                    if (((Convert.ToDateTime(arguments[1])).Subtract(Convert.ToDateTime(arguments[0]))).Days <= 0)
                    {
                        finalSTR = "0";
                    }
                    else
                    {
                        // Arguments are passed in reverse order: the second date becomes payDate
                        // and the first becomes dueDate.
                        finalSTR = CalendarMonthDiff(Convert.ToDateTime(arguments[1]), Convert.ToDateTime(arguments[0])).ToString();                        
                    }
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("CALENDARMONTHS", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region MonthDiff(DueDate,PayoffDate) - DO NOT USE.  IT IS WRONG
            //Override
            //MonthDiff(DueDate,PayoffDate) - DO NOT USE IT IS WRONG
            funcIndex = res.IndexOf("MONTHDIFF", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula MonthDiff missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula MonthDiff does not have 2 values: " + res);
                if (!IsDate(arguments[0])) arguments[0] = DateTime.MinValue.ToString();
                if (!IsDate(arguments[1])) arguments[1] = DateTime.MinValue.ToString();
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue
                    || Convert.ToDateTime(arguments[1]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    // Besides non-positive spans, either date equal to the fixed early date built
                    // in this condition also yields 0.
                    if (((Convert.ToDateTime(arguments[1])).Subtract(Convert.ToDateTime(arguments[0]))).Days <= 0 
                        || Convert.ToDateTime(arguments[1]) == new DateTime(1753, 01,01)
                        || Convert.ToDateTime(arguments[0]) == new DateTime(1753, 01, 01))
                    {
                        finalSTR = "0";
                    }
                    else
                    {
                        // As with CalendarMonths, the second argument becomes payDate and the
                        // first becomes dueDate.
                        finalSTR = MonthDiff(Convert.ToDateTime(arguments[1]), Convert.ToDateTime(arguments[0])).ToString();
                    }
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("MONTHDIFF", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region MonthDayDiff(DueDate,PayoffDate) 
            funcIndex = res.IndexOf("MONTHDAYDIFF", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula MonthDayDiff missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula MonthDayDiff does not have 2 values: " + res);
                if (!IsDate(arguments[0])) arguments[0] = DateTime.MinValue.ToString();
                if (!IsDate(arguments[1])) arguments[1] = DateTime.MinValue.ToString();
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue
                    || Convert.ToDateTime(arguments[1]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    if (((Convert.ToDateTime(arguments[1])).Subtract(Convert.ToDateTime(arguments[0]))).Days <= 0
                        || Convert.ToDateTime(arguments[1]) == new DateTime(1753, 01, 01)
                        || Convert.ToDateTime(arguments[0]) == new DateTime(1753, 01, 01))
                    {
                        finalSTR = "0";
                    }
                    else
                    {
                        // Same guards as MonthDiff; the count comes from MonthDayDiff, with the
                        // second argument as payDate.
                        finalSTR = MonthDayDiff(Convert.ToDateTime(arguments[1]), Convert.ToDateTime(arguments[0])).ToString();
                    }
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("MONTHDAYDIFF", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region MonthDay2Diff(DueDate,PayoffDate) 
            funcIndex = res.IndexOf("MONTHDAY2DIFF", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1)
                {
                    throw new Exception("Bad Formula MonthDay2Diff missing ): " + res);
                }

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula MonthDay2Diff does not have 2 values: " + res);
                if (!IsDate(arguments[0])) arguments[0] = DateTime.MinValue.ToString();
                if (!IsDate(arguments[1])) arguments[1] = DateTime.MinValue.ToString();
                if (Convert.ToDateTime(arguments[0]) == DateTime.MinValue
                    || Convert.ToDateTime(arguments[1]) == DateTime.MinValue)
                {
                    finalSTR = "0";
                }
                else
                {
                    if (((Convert.ToDateTime(arguments[1])).Subtract(Convert.ToDateTime(arguments[0]))).Days <= 0
                        || Convert.ToDateTime(arguments[1]) == new DateTime(1753, 01, 01)
                        || Convert.ToDateTime(arguments[0]) == new DateTime(1753, 01, 01))
                    {
                        finalSTR = "0";
                    }
                    else
                    {
                        // Same guards again, with MonthDay2Diff computing the count.
                        finalSTR = MonthDay2Diff(Convert.ToDateTime(arguments[1]), Convert.ToDateTime(arguments[0])).ToString();
                    }
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("MONTHDAY2DIFF", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region Max(val1,val2)
            //Override
            //Max(4,10) = 10
            funcIndex = IndexOfFunction(res, "MAX");
            // IndexOfFunction skips names preceded by 'Math.', leaving Math.Max calls for the
            // reflection pass at the end.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula Max missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                // Exactly two arguments are required; each one is used directly if it parses as a
                // decimal, and is otherwise evaluated as a formula first.
                if (arguments.Length != 2) throw new Exception("Bad Formula Max does not have 2 values: " + res);
                if (!IsNumeric(arguments[0]))
                {
                    arguments[0] = Calculate(arguments[0]).ToString();
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula Max 1st Param not valid: " + res);
                }
                if (!IsNumeric(arguments[1]))
                {
                    arguments[1] = Calculate(arguments[1]).ToString();
                    if (!IsNumeric(arguments[1])) throw new Exception("Bad Formula Max 2nd Param not valid: " + res);
                }

                // For Max(4,10-3), the second argument is evaluated to 7, and the call is replaced
                // by 7.
                finalSTR = Math.Max(Convert.ToDecimal(arguments[0]), Convert.ToDecimal(arguments[1])).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = IndexOfFunction(res, "MAX");
            }
            #endregion

            #region Min(val1,val2)
            //Override
            //Min(4,10) = 4
            funcIndex = IndexOfFunction(res, "MIN");
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula Min missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula Min does not have 2 values: " + res);
                if (!IsNumeric(arguments[0]))
                {
                    arguments[0] = Calculate(arguments[0]).ToString();
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula Min 1st Param not valid: " + res);
                }
                if (!IsNumeric(arguments[1]))
                {
                    arguments[1] = Calculate(arguments[1]).ToString();
                    if (!IsNumeric(arguments[1])) throw new Exception("Bad Formula Min 2nd Param not valid: " + res);
                }

                finalSTR = Math.Min(Convert.ToDecimal(arguments[0]), Convert.ToDecimal(arguments[1])).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = IndexOfFunction(res, "MIN");
            }
            #endregion

            #region Stratified(varName,val)
            //Override
            //Stratified(KILOTIME,2000)
            funcIndex = res.IndexOf("STRATIFIED", StringComparison.CurrentCultureIgnoreCase);
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula Stratified missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 2) throw new Exception("Bad Formula Stratified does not have 2 values: " + res);
                // The first argument must not be numeric because it names the variable whose
                // entries are searched; it is written bare, without braces, so variable
                // replacement has left it in place.
                if (IsNumeric(arguments[0])) throw new Exception("Bad Formula Stratified 1st Param not valid: " + res);
                if (!IsNumeric(arguments[1]))
                {
                    arguments[1] = Calculate(arguments[1]).ToString();
                    if (!IsNumeric(arguments[1])) throw new Exception("Bad Formula Stratified 2nd Param not valid: " + res);
                }

                // The amount selects a tier in GetStratified; an amount that matches no tier gives
                // 0.
                finalSTR = GetStratified(arguments[0], Convert.ToDecimal(arguments[1])).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("STRATIFIED", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region CeilingPer100(val)
            //Override
            //CeilingPer100(10001) = 101
            funcIndex = res.IndexOf("CEILINGPER100", StringComparison.CurrentCultureIgnoreCase);
            // CEILINGPER100 uses a plain search and must run before CEILING, because the CEILING
            // search would find the start of this name and replace the whole call with a plain
            // ceiling.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula CeilingPer100 missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                // Exactly one argument is allowed, and a blank one is rejected before any parsing.
                if (arguments.Length != 1) throw new Exception("Bad Formula CeilingPer100 does not have 1 values " + res);
                if (string.IsNullOrWhiteSpace(arguments[0])) throw new Exception("Bad Formula CeilingPer100 missing parameter: " + res);
                if (!IsNumeric(arguments[0]))
                {
                    arguments[0] = Calculate(arguments[0]).ToString();
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula CeilingPer100 1st Param not valid: " + res);
                }

                // Divides by 100 and rounds up, so 250 gives 3 and 200 gives 2; negative values
                // round toward zero, so -250 gives -2.
                finalSTR = Math.Ceiling(Convert.ToDecimal(arguments[0]) / 100m).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("CEILINGPER100", StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            #region Ceiling(val)
            //Override
            //Ceiling(10000.2) = 10001
            funcIndex = IndexOfFunction(res, "CEILING");
            // Math.Ceiling calls are skipped by IndexOfFunction and handled by the reflection
            // pass.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula Ceiling missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 1) throw new Exception("Bad Formula Ceiling does not have 1 values " + res);
                if (string.IsNullOrWhiteSpace(arguments[0])) throw new Exception("Bad Formula Ceiling missing parameter: " + res);
                if (!IsNumeric(arguments[0]))
                {
                    arguments[0] = Calculate(arguments[0]).ToString();
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula Ceiling 1st Param not valid: " + res);
                }

                // Rounds up to the next whole number, so 2.1 gives 3 and -2.1 gives -2.
                finalSTR = Math.Ceiling(Convert.ToDecimal(arguments[0])).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = IndexOfFunction(res, "CEILING");
            }
            #endregion

            #region Factorial(val)
            //Override
            //Factorial(5) = 120
            funcIndex = res.IndexOf("!");
            // Factorial is triggered by the '!' character, not by a name: a call is written as
            // !(5), and any text between '!' and '(' is replaced along with it.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula Factorial missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                if (arguments.Length != 1) throw new Exception("Bad Formula Factorial does not have 1 values " + res);
                if (string.IsNullOrWhiteSpace(arguments[0])) throw new Exception("Bad Formula Factorial missing parameter: " + res);
                if (!IsNumeric(arguments[0]))
                {
                    arguments[0] = Calculate(arguments[0]).ToString();
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula Factorial 1st Param not valid: " + res);
                }

                // Convert.ToInt64 needs whole-number text, so an argument such as 5.5 throws a
                // FormatException; values of 1 or less give 1.
                finalSTR = Factorial(Convert.ToInt64(arguments[0])).ToString();

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = res.IndexOf("!");
            }
            #endregion

            #region Round(val,)
            //Override
            //Round(.444) = .44
            funcIndex = IndexOfFunction(res, "ROUND");
            // Math.Round calls are skipped here and left for the reflection pass.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula ROUND missing ): " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');
                // The first argument is evaluated before the argument count is checked, so a bad
                // expression there fails inside Calculate.
                if (!IsNumeric(arguments[0])) arguments[0] = Calculate(arguments[0]).ToString();
                if (arguments.Length == 1)
                {
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula ROUND 1st Param not valid: " + res);
                    // With one argument, RoundData uses its own default of 2 places rather than
                    // DefaultRoundingDecimalPlaces, and follows RoundingRule: Round(2.345) gives
                    // 2.34 under ToEven and 2.35 under AwayFromZero.
                    finalSTR = RoundData(Convert.ToDecimal(arguments[0])).ToString();
                }
                else
                {
                    if (arguments.Length != 2) throw new Exception("Bad Formula ROUND does not have 2 values: " + res);
                    if (!IsNumeric(arguments[0])) throw new Exception("Bad Formula ROUND 1st Param not valid: " + res);
                    if (!IsNumeric(arguments[1]))
                    {
                        arguments[1] = Calculate(arguments[1]).ToString();
                        if (!IsNumeric(arguments[1])) throw new Exception("Bad Formula ROUND 2nd Param not valid: " + res);
                    }
                    // The second argument is the number of decimal places and must parse as an
                    // Int32; values outside 0 to 28 make the decimal Math.Round throw
                    // ArgumentOutOfRangeException.
                    finalSTR = RoundData(Convert.ToDecimal(arguments[0]), Convert.ToInt32(arguments[1])).ToString();
                }

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                funcIndex = IndexOfFunction(res, "ROUND");
            }
            #endregion

            #region System.Math
            //Math.PI
            //Math.EE
            //Math.Ceiling(.2)
            string MATH = "Math.";
            // The constants are replaced by exact, case-sensitive text before the general search,
            // so Math.PI and Math.EE never reach the method lookup; the inserted text comes from
            // double.ToString under the current culture.
            res = res.Replace(MATH + "PI", Math.PI.ToString());
            res = res.Replace(MATH + "EE", Math.E.ToString());

            funcIndex = res.IndexOf(MATH, StringComparison.CurrentCultureIgnoreCase);
            // Any remaining 'Math.' prefix, found case-insensitively, must be followed by a method
            // name and a bracketed argument list.
            while (funcIndex > -1)
            {
                int leftParenIndex = -1;
                int rightParenIndex = -1;
                string argumentText = "";
                string finalSTR = "";
                leftParenIndex = res.IndexOf("(", funcIndex);
                if (leftParenIndex > -1)
                {
                    rightParenIndex = res.IndexOf(")", leftParenIndex);
                }
                if (rightParenIndex == -1) throw new Exception("Bad Formula System.Math missing ): " + res);

                string funcName = "";
                try
                {
                    // The name is the text between 'Math.' and the next '('; when the bracket
                    // follows the prefix directly, the name stays empty and the formula is
                    // rejected.
                    if ((funcIndex + MATH.Length) < leftParenIndex)
                    {
                        funcName = res.Substring(funcIndex + MATH.Length, leftParenIndex - (funcIndex + MATH.Length));
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Bad Formula System.Math could not read function name: " + res, ex);
                }
                if (string.IsNullOrWhiteSpace(funcName.Trim())) throw new Exception("Bad Formula System.Math could not find function name: " + res);

                argumentText = res.Substring(leftParenIndex + 1, rightParenIndex - leftParenIndex - 1);
                string[] arguments = argumentText.Split(',');

                Type[] paramTypes = new Type[arguments.Length];
                object[] paramValues = new object[arguments.Length];

                // Every argument is converted to decimal, with non-numeric ones evaluated as
                // formulas first, so the lookup starts from an all-decimal signature.
                for (int i = 0; i < arguments.Length; i++)
                {
                    if (!IsNumeric(arguments[i]))
                    {
                        arguments[i] = Calculate(arguments[i]).ToString();
                        if (!IsNumeric(arguments[i])) throw new Exception("Bad Formula System.Math 1st Param not valid: " + res);
                    }

                    paramTypes[i] = typeof(decimal);
                    paramValues[i] = Convert.ToDecimal(arguments[i]);
                }

                // Type.GetMethod matches the name case-sensitively and needs the exact parameter
                // types. Math.Max(2,3) binds to the decimal overload and returns 3, while
                // Math.Sqrt(16) has no decimal overload, so the lookup falls back to the
                // all-double one and returns 4.
                MethodInfo method = GetMathMethod(funcName, paramTypes);
                if (method == null)
                {
                    for (int i = 0; i < paramTypes.Length; i++)
                    {
                        paramTypes[i] = typeof(double);
                        paramValues[i] = Convert.ToDouble(paramValues[i]);
                    }

                    method = GetMathMethod(funcName, paramTypes);
                }

                // A static method ignores the target passed to Invoke. A NaN result, such as
                // Math.Sqrt(-1), is written as 0.
                finalSTR = method.Invoke(typeof(System.Math), paramValues).ToString();
                if (finalSTR.Trim() == "NaN") finalSTR = "0";

                if (funcIndex == 0)
                {
                    res = finalSTR + res.Substring(rightParenIndex + 1);
                }
                else
                {
                    if (rightParenIndex == res.Length - 1)
                    {
                        res = res.Substring(0, funcIndex) + finalSTR;
                    }
                    else
                    {
                        res = res.Substring(0, funcIndex) + finalSTR + res.Substring(rightParenIndex + 1);
                    }
                }

                // The search restarts after each splice, so repeated Math calls are handled one at
                // a time.
                funcIndex = res.IndexOf(MATH, StringComparison.CurrentCultureIgnoreCase);
            }
            #endregion

            return res;
        }

        /// <summary>
        /// Finds the first case-insensitive occurrence of name that is not directly preceded by
        /// 'Math.', returning -1 when there is none. For Math.Max(1,2)+MAX(3,4) it returns the
        /// position of the second MAX.
        /// </summary>
        private static int IndexOfFunction(string data, string name)
        {
            string prefix = "Math.";
            int index = data.IndexOf(name, StringComparison.CurrentCultureIgnoreCase);
            while (index >= prefix.Length
                && string.Compare(data, index - prefix.Length, prefix, 0, prefix.Length, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                index = data.IndexOf(name, index + 1, StringComparison.CurrentCultureIgnoreCase);
            }
            return index;
        }

        private static MethodInfo GetMathMethod(string mathFunction, Type[] paramTypes)
        {
            // Returns null when System.Math has no public method with that name and that exact
            // parameter list.
            return typeof(System.Math).GetMethod(mathFunction, paramTypes);
        }

        /// <summary>
        /// Computes the recursive product n*(n-1)*...*2, so 5 gives 120; 20 is the largest input
        /// whose factorial fits in a long.
        /// </summary>
        public static long Factorial(long number)
        {
            if (number <= 1) return 1;
            return number * Factorial(number - 1);
        }
        #endregion


        #region Common
        /// <summary>
        /// calculated the months between accounting for days of the month
        /// </summary>
        /// <param name="payDate"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        public static int CalendarMonthDiff(DateTime payDate, DateTime dueDate)
        {
            int monthDiff = 0;
            monthDiff += (payDate.Year - dueDate.Year) * 12;
            monthDiff += payDate.Month - dueDate.Month;
            // Counts whole calendar months between the two dates, then adds one unless dueDate is
            // the last day of its month. A dueDate on day 15 of month 1 and a payDate in month 3
            // of the same year give 2 + 1 = 3; a dueDate on the last day of month 1 gives 2.
            if (dueDate.Month == dueDate.AddDays(1).Month)
            {
                monthDiff++;
            }
            return monthDiff;
        }

        /// <summary>
        /// does not account for the day of the month when calculating month difference, only full months accounted for
        /// </summary>
        /// <param name="payDate"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        public static int MonthDiff(DateTime payDate, DateTime dueDate)
        {
            // Only years and months count: a dueDate in month 11 and a payDate in month 3 of the
            // next year give 12 + (3 - 11) = 4, whatever the days.
            int monthDiff = 0;
            monthDiff += (payDate.Year - dueDate.Year) * 12;
            monthDiff += payDate.Month - dueDate.Month;
            return monthDiff;
        }

        /// <summary>
        /// does not account for the day of the month when calculating month difference, only full months accounted for
        /// subtracts 1 month if the payment date day is less than the due date day
        /// </summary>
        /// <param name="payDate"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        public static int MonthDayDiff(DateTime payDate, DateTime dueDate)
        {
            int monthDiff = 0;
            monthDiff += (payDate.Year - dueDate.Year) * 12;
            monthDiff += payDate.Month - dueDate.Month;
            // Subtracts one when the pay day of the month is not after the due day, equal days
            // included. Due on day 15 of month 1 and paid on day 15 of month 3 gives 2 - 1 = 1;
            // paid on day 16, it stays 2. A zero or negative difference is left unchanged.
            if (monthDiff > 0 && payDate.Day <= dueDate.Day)
                monthDiff--;
            return monthDiff;
        }

        /// <summary>
        /// does not account for the day of the month when calculating month difference, only full months accounted for
        /// adds 1 month if the payment date day is greater than the due date day
        /// </summary>
        /// <param name="payDate"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        public static int MonthDay2Diff(DateTime payDate, DateTime dueDate)
        {
            int monthDiff = 0;
            monthDiff += (payDate.Year - dueDate.Year) * 12;
            monthDiff += payDate.Month - dueDate.Month;
            // Adds one when the pay day of the month is after the due day: due on day 10 of month
            // 1 and paid on day 20 of month 3 gives 2 + 1 = 3, while equal or earlier days keep 2.
            if (monthDiff > 0 && payDate.Day > dueDate.Day)
                monthDiff++;
            return monthDiff;
        }


        /// <summary>
        /// Uses decimal.TryParse under the current culture, which accepts a leading sign, group
        /// separators and surrounding spaces but rejects an empty string.
        /// </summary>
        private static bool IsNumeric(string data)
        {
            decimal number;
            return decimal.TryParse(data, out number);
        }
        /// <summary>
        /// Uses DateTime.TryParse under the current culture, so which texts count as dates depends
        /// on that culture.
        /// </summary>
        private static bool IsDate(string date)
        {
            DateTime dateCheck;
            return DateTime.TryParse(date, out dateCheck);
        }
        #endregion


        #region Replace Variable
        /// <summary>
        /// Replaces each {name} with the value returned by GetVariable, working from the first '{'
        /// and the first '}' on each pass, so braces cannot be nested. For {RATE}*100, with RATE
        /// holding a base value of 0.05, the text becomes 0.05*100. Leftover unmatched braces raise
        /// an exception that quotes the formula as passed in.
        /// </summary>
        private string ReplaceVariables(string data)
        {
            string res = data;
            string varData = "";
            string varResult = "";
            int leftVarIndex = 0;
            int rightVarIndex = 0;

            leftVarIndex = res.IndexOf("{");
            rightVarIndex = res.IndexOf("}");
            while (leftVarIndex > -1 && rightVarIndex > -1)
            {
                // A '}' that comes before the first '{' is rejected.
                if (leftVarIndex >= rightVarIndex + 1) throw new Exception("Bad Formula } found before {: " + data);
                if (leftVarIndex == rightVarIndex + 1) throw new Exception("Bad Formula missing variable: " + data);

                // The name is the text strictly between the braces, passed on unchanged;
                // GetVariable uppercases it for the lookup.
                varData = res.Substring(leftVarIndex + 1, rightVarIndex - 1 - (leftVarIndex + 1) + 1);
                varResult = GetVariable(varData);

                if (leftVarIndex == 0)
                {
                    res = varResult + res.Substring(rightVarIndex + 1);
                }
                else
                {
                    if (rightVarIndex == res.Length - 1)
                    {
                        res = res.Substring(0, leftVarIndex) + varResult;
                    }
                    else
                    {
                        res = res.Substring(0, leftVarIndex) + varResult + res.Substring(rightVarIndex + 1);
                    }
                }

                leftVarIndex = res.IndexOf("{");
                rightVarIndex = res.IndexOf("}");
            }

            // handle errors
            if (leftVarIndex > -1) throw new Exception("Bad Formula found unmatched {: " + data);
            if (rightVarIndex > -1) throw new Exception("Bad Formula found unmatched }: " + data);


            return res;
        }

        /// <summary>
        /// Returns a variable's value as text, using only the first entry of its list. A non-blank
        /// formula is evaluated through Calculate, with the entry's Disburse flag as roundResult; a
        /// date variable yields its date part as culture-formatted text; anything else yields
        /// BaseValue. An unknown name or an empty list throws. A formula that refers back to its
        /// own variable, directly or through others, recurses without end.
        /// </summary>
        public string GetVariable(string varName)
        {
            string varNameU = varName.ToUpper();
            if (Variables.ContainsKey(varNameU))
            {
                List<IFeeDetail> data = Variables[varNameU];
                foreach (IFeeDetail fd in data)
                {
                    if (!string.IsNullOrWhiteSpace(fd.FormulaFunction))
                    {
                        return Calculate(fd.FormulaFunction, fd.Disburse).ToString();
                    }
                    else if (fd.VariableType == FeeVariableType.DateVariable)
                    {
                        DateTime value = fd.DateVariable;
                        value = value.Date;
                        return value.ToString();
                    }
                    else
                    {
                        return fd.BaseValue.ToString();
                    }
                }
            }

            // handle errors
            throw new Exception("Bad Formula variable not found: " + varName);
        }

        /// <summary>
        /// Returns the evaluated formula or BaseValue of the first entry whose MinAmount to
        /// MaxAmount range, inclusive at both ends, contains amount. Entries are checked in list
        /// order, so when ranges overlap the earlier entry wins. An unknown name, or an amount
        /// outside every range, returns 0 rather than throwing; with tiers 0-1000 and 1001-5000, an
        /// amount of 2000 selects the second.
        /// </summary>
        private decimal GetStratified(string varName, decimal amount)
        {
            string varNameU = varName.ToUpper();
            if (Variables.ContainsKey(varNameU))
            {
                List<IFeeDetail> data = Variables[varNameU];
                foreach (IFeeDetail fd in data)
                {
                    if (fd.MinAmount <= amount && amount <= fd.MaxAmount)
                    {
                        if (!string.IsNullOrWhiteSpace(fd.FormulaFunction))
                        {
                            return Calculate(fd.FormulaFunction, fd.Disburse);
                        }
                        return fd.BaseValue;
                    }
                }
            }

            // handle errors
            return 0m;
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Maps uppercase variable names to their fee detail entries; GetVariable reads only the
        /// first entry of a list, while GetStratified searches all of them by amount. The setter
        /// can replace the whole table, including with one that uses a different key comparer.
        /// </summary>
        public Dictionary<string, List<IFeeDetail>> Variables { get; set; }
        #endregion



        #region RoundData
        /// <summary>
        /// Static, so shared by every instance; Calculate uses it when roundResult is true, and
        /// each constructor call sets it to 2.
        /// </summary>
        public static int DefaultRoundingDecimalPlaces { get; set; }

        /// <summary>
        /// Chooses how RoundData settles a value exactly halfway between two results.
        /// </summary>
        public enum RoundingTieBreakingRule
        {
            ToEven,
            AwayFromZero,
        }

        /// <summary>
        /// Static and shared by all engines; it starts as ToEven.
        /// </summary>
        private static RoundingTieBreakingRule _roundingRule = RoundingTieBreakingRule.ToEven;
        public static RoundingTieBreakingRule RoundingRule
        {
            get
            {
                return _roundingRule;
            }
            set
            {
                _roundingRule = value;
            }
        }

        /// <summary>
        /// Rounds with the decimal Math.Round, using ToEven or AwayFromZero according to
        /// RoundingRule; any other enum value falls back to ToEven. At two places, 2.345 gives 2.34
        /// under ToEven and 2.35 under AwayFromZero, while 2.355 gives 2.36 under both.
        /// </summary>
        public static decimal RoundData(decimal value, int decimalPlaces = 2)
        {
            switch (RoundingRule)
            {
                case RoundingTieBreakingRule.ToEven:
                    return Math.Round(value, decimalPlaces, MidpointRounding.ToEven);
                case RoundingTieBreakingRule.AwayFromZero:
                    return Math.Round(value, decimalPlaces, MidpointRounding.AwayFromZero);
                default:
                    return Math.Round(value, decimalPlaces, MidpointRounding.ToEven);
            }
        }


        /// <summary>
        /// Rounds by scaling the magnitude up, adding one half, converting to an integer and
        /// scaling back down.
        /// </summary>
        private static decimal RoundDataInternalMethod(decimal value, int decimalPlaces = 2)
        {
            decimal decAfter;
            decimal decBefore;

            // The place count is taken as an absolute value and capped at 4, so -3 means 3 places
            // and 6 means 4.
            int decPlace = Math.Abs(decimalPlaces);
            if (decPlace > 4) decPlace = 4;

            decBefore = value;
            decAfter = Math.Abs(decBefore);

            decAfter = decAfter * Convert.ToDecimal(Math.Pow(10, decPlace));
            decAfter = decAfter + 0.5M;
            // Rounding works on the magnitude, and the sign of the original value is applied
            // afterwards, so a zero value yields 0.
            decAfter = Math.Sign(decBefore) * Convert.ToInt32(decAfter);
            return decAfter / Convert.ToDecimal(Math.Pow(10, decPlace));
        }
        #endregion



        #region Fields
        /// <summary>
        /// Token kinds returned by GetTypeOfItem; Unknown covers letters and any other symbol, and
        /// Parenthesis is reported for either bracket.
        /// </summary>
        private enum eTypeOfItem
        {
            Unknown,
            Parenthesis,
            Exponent,
            Multiply,
            Divide,
            Add,
            Subtract,
            Number,
            Modulus
        }

        /// <summary>
        /// Shared by UpdateLog, Log and ClearLog; entries from nested Calculate calls land in the
        /// same builder.
        /// </summary>
        private StringBuilder _log = new StringBuilder("");
        #endregion
    }
}
