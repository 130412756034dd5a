/*
 * Fills stamp and endorsement text templates with live values. Two kinds of placeholder are
 * handled. Brace tokens such as {PAGECOUNT} are swapped by plain, case-sensitive string
 * replacement from the document, image, receipt, payment, lookup lists, settings and the clock.
 * Bracket fields in the form [prefix,Class.Property,format,suffix,conditional] are then resolved
 * one at a time, always the leftmost first. For each bracket field, StampVariable parses the text,
 * the main overload picks the source object from the class name and reads the property by
 * reflection, and StampVariable formats the value and wraps it in its prefix and suffix. The two
 * smaller overloads handle only brace tokens, and only for a document or for a receipt and
 * payment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TaxDeed.Domain.Entities
{
    public class Stamps
    {
        /// <summary>
        /// Static, so it is shared by every call in the process. The misc.loggedinuserid field
        /// outputs it only when it is greater than zero; otherwise that field resolves to empty.
        /// </summary>
        public static Int64 LoggedInUserId { get; set; }

        /// <summary>
        /// Any source argument may be null, and the tokens that depend on it are then left in the
        /// text unchanged. Brace tokens must match exactly in case, so {page} is not replaced.
        /// </summary>
        public static string ReplaceStampVariables(string stamp, Case tcase, Document doc, DocumentImage docimg, Receipt receipt, List<Setting> settings, List<User> users, LookupListRetriever lookup, object book, ReceiptPayment payment, CheckRequestType checkRequestType = null, ReceiptType receiptType = null)
        {

            var settingsRetriever = new Setting.Retriever(settings);

            // When no image is passed, the document's image with the lowest ImageSequence supplies
            // the page tokens.
            if (docimg == null && doc != null && doc.DocumentImages.Count > 0)
                docimg = doc.DocumentImages.OrderBy(t => t.ImageSequence).First();

            if (docimg != null)
            {

                stamp = stamp.Replace("{PAGE}", docimg.PageNumber);
                stamp = stamp.Replace("{PAGESEQUENCE}", docimg.ImageSequence.ToString());

                // With no book number (empty or "0"), the token becomes sequence OF total. For
                // example, image 2 of a document with 5 normal images gives "2 OF 5". With a book
                // number it becomes "BK: 12  PG: 34", with two spaces before PG.
                if (docimg.BookNumber.IsEmpty() || docimg.BookNumber.NullSafeTrim() == "0")
                {
                    stamp = stamp.Replace("{PASTPRESENTBOOKPAGE}", docimg.ImageSequence.ToString() + " OF " + (doc != null ? doc.DocumentImagesCount(DocumentImageType.normal, false).ToString() : ""));
                }
                else
                {
                    stamp = stamp.Replace("{PASTPRESENTBOOKPAGE}", "BK: " + docimg.BookNumber.NullSafeTrim() + "  PG: " + docimg.PageNumber.NullSafeTrim());
                }
            }

            if (lookup != null)
            {
                foreach (var endrsmt in lookup.GetEndorsementImageLookups())
                {
                    // The tripled braces in the format string print literal braces, so a lookup
                    // named SEAL replaces the token {SEAL} with its ListValue.
                    stamp = stamp.Replace(string.Format("{{{0}}}", endrsmt.ListName),
                        string.Format("{0}", endrsmt.ListValue));
                }
            }

            if (doc != null && docimg != null)
                stamp = stamp.Replace("{PAGESEQUENCE-NONDELETED}", doc.GetImagePositionAccountingForDeletedPages(DocumentImageType.normal, docimg.ImageSequence.GetValueOrDefault()).ToString());

            if (doc != null)
            {
                // The second argument of DocumentImagesCount is false for the plain counts and
                // true for the -NONDELETED count.
                stamp = stamp.Replace("{PAGECOUNTTRANSFER}", doc.DocumentImagesCount(DocumentImageType.transferform, false).ToString());
                stamp = stamp.Replace("{PAGECOUNT}", doc.DocumentImagesCount(DocumentImageType.normal, false).ToString());
                stamp = stamp.Replace("{PAGECOUNT-NONDELETED}", doc.DocumentImagesCount(DocumentImageType.normal, true).ToString());
                stamp = stamp.Replace("{LASTPAGE}", doc.LastPageNumber);

                Type ourtype = doc.GetType();
                // DeclaredOnly limits this to public instance properties declared on the
                // document's own runtime type, not inherited ones. Each one found turns
                // {PropertyName} into its string value. This runs after the fixed page tokens, so
                // those have already been replaced.
                PropertyInfo[] theprops = ourtype.GetProperties(BindingFlags.DeclaredOnly |
                                                                  BindingFlags.Public |
                                                                 BindingFlags.Instance);

                foreach (PropertyInfo pi in theprops)
                {
                    stamp = stamp.Replace("{" + pi.Name + "}", doc.GetPropByName(pi.Name));
                }
            }

            if (tcase != null)
            {
                stamp = stamp.Replace("{ORDERNUMBER}", tcase.Id.ToString());
            }

            // Uses a 12-hour clock with AM/PM. Each token reads DateTime.Now separately.
            stamp = stamp.Replace("{DATETIME}", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"));
            stamp = stamp.Replace("{TIME}", DateTime.Now.ToString("hh:mm:ss tt"));
            stamp = stamp.Replace("{DATE}", DateTime.Now.ToString("MM/dd/yyyy"));

            if (receipt != null)
            {
                stamp = stamp.Replace("{RECEIPTNUMBER}", receipt.ReceiptNumber.ToString());
                // These formats use no leading zeros. A missing CashierDate formats DateTime's
                // default value instead of leaving the token in place.
                stamp = stamp.Replace("{CASHIERDATE}", receipt.CashierDate.GetValueOrDefault().ToString("M/d/yyyy"));
                stamp = stamp.Replace("{CASHIERDATETIME}", receipt.CashierDate.GetValueOrDefault().ToString("M/d/yyyy h:m:s tt"));
                stamp = stamp.Replace("{CASHIERTIME}", receipt.CashierDate.GetValueOrDefault().ToString("h:m:s tt"));

                // The cashier is matched by id. If no user matches, {CASHIER} stays in the text.
                var user = users.Where(x => x.Id == receipt.CashierByUserId).FirstOrDefault();
                if (user != null)
                {
                    stamp = stamp.Replace("{CASHIER}", user.FullName);
                }
                user = null;
            }

            if (payment != null)
            {
                stamp = stamp.Replace("{REFNUMBER}", payment.ReferenceNumber);
                // {DLNUMBER} and {REFNUMBER} both receive ReferenceNumber. {AMOUNT} uses the
                // current culture's currency format.
                stamp = stamp.Replace("{DLNUMBER}", payment.ReferenceNumber);
                stamp = stamp.Replace("{AMOUNT}", string.Format("{0:C}", payment.PaymentAmount));
            }

            // The check is case-insensitive, but it only decides whether to call the settings
            // lookups at all. The replacements themselves still need the exact uppercase tokens.
            if (stamp.ToLower().IndexOf("{county") > -1)
            {
                stamp = stamp.Replace("{COUNTYNAME}", settingsRetriever.GetCountyName());
                stamp = stamp.Replace("{COUNTYTITLE}", settingsRetriever.GetCountyTitle());
                stamp = stamp.Replace("{COUNTYCLERK}", settingsRetriever.GetCountyClerk());
                stamp = stamp.Replace("{COUNTYADDRESS1}", settingsRetriever.GetCountyAddress1());
                stamp = stamp.Replace("{COUNTYADDRESS2}", settingsRetriever.GetCountyAddress2());
                stamp = stamp.Replace("{COUNTYCITY}", settingsRetriever.GetCountyCity());
                stamp = stamp.Replace("{COUNTYSTATE}", settingsRetriever.GetCountyState());
                stamp = stamp.Replace("{COUNTYZIP}", settingsRetriever.GetCountyZip());
                stamp = stamp.Replace("{COUNTYPHONE}", settingsRetriever.GetCountyPhone());
                stamp = stamp.Replace("{COUNTYEMAIL}", settingsRetriever.GetCountyEmail());
            }

            // GetField returns the inside of the first [ ] pair, or an empty string. The loop
            // keeps resolving and replacing the leftmost field until none are left.
            string bracketValue = StampVariable.GetField(stamp);
            string replacementValue = "";
            StampVariable sv = null;
            Document curdoc = doc;
            DocumentImage curDocImg = docimg;

            while (!bracketValue.IsEmpty()) //replace variables in [...]
            {
                int funcStart = bracketValue.IndexOf("(");
                int funcEnd = bracketValue.IndexOf(")");
                string[] functions = null;
                string[] condFunctions = null;
                if (funcStart > -1 && funcEnd > -1)
                {
                    string funcTxt = bracketValue.Substring(funcStart + 1, funcEnd - funcStart - 1);
                    string[] funcTxtSplit = funcTxt.Split(new char[] { ';' });

                    string functionsString = funcTxtSplit[0];
                    functions = functionsString.Split(new char[] { ',' });

                    string condFunctionsString = "";
                    if (funcTxtSplit.Count() > 1)
                        condFunctionsString = funcTxtSplit[1];
                    condFunctions = condFunctionsString.Split(new char[] { ',' });
                }

                List<Document> consolidatedDocs = new List<Document>() { };
                // Splits the bracket text into prefix, class, property, format, suffix and
                // conditional; see the StampVariable constructor.
                sv = new StampVariable(bracketValue);
                string bracketDataValue = "";
                bool UseFormatOnce = consolidatedDocs.Count > 0;

                do
                {
                    if (consolidatedDocs.Count > 0)
                    {
                        curdoc = consolidatedDocs[0];
                        consolidatedDocs.RemoveAt(0);
                    }
                    replacementValue = "";
                    if (!bracketValue.IsEmpty())
                    {
                        // The class name is compared in lower case. A field with no dot in its
                        // variable part was defaulted to Case by the constructor.
                        switch (sv.ClassName.NullSafeTrimToLower())
                        {
                            case "case":
                                {
                                    if (tcase == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    // Property names ending in "date" (any case) are read with the
                                    // fixed date-and-time format; all others use plain ToString
                                    // text.
                                    if (sv.PropertyName.NullSafeTrimToLower().Right(4) == "date")
                                        replacementValue = tcase.GetDatePropByName(sv.PropertyName);
                                    else
                                        replacementValue = tcase.GetPropByName(sv.PropertyName);
                                    // A non-empty value survives only if the property named in
                                    // Conditional reads as a boolean true ("True" or "true"). An
                                    // empty, missing or non-boolean conditional blanks the value.
                                    if (!replacementValue.IsEmpty() && !sv.Conditional.IsEmpty())
                                    {
                                        //check for the conditional
                                        string conditionalValue = tcase.GetPropByName(sv.Conditional);
                                        bool yesNo = false;
                                        bool.TryParse(conditionalValue, out yesNo);
                                        if (yesNo == false)
                                            replacementValue = "";
                                    }
                                    break;
                                }
                            case "document":
                            case "doc":
                                {
                                    // Same rules as the case branch, applied to the current
                                    // document.
                                    if (curdoc == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    if (sv.PropertyName.NullSafeTrimToLower().Right(4) == "date")
                                        replacementValue = curdoc.GetDatePropByName(sv.PropertyName);
                                    else
                                        replacementValue = curdoc.GetPropByName(sv.PropertyName);
                                    if (!replacementValue.IsEmpty() && !sv.Conditional.IsEmpty())
                                    {
                                        //check for the conditional
                                        string conditionalValue = curdoc.GetPropByName(sv.Conditional);
                                        bool yesNo = false;
                                        bool.TryParse(conditionalValue, out yesNo);
                                        if (yesNo == false)
                                            replacementValue = "";
                                    }


                                    break;
                                }
                            case "image":
                            case "documentimage":
                                {

                                    if (curDocImg == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    // Image, receipt, payment and the type branches below read the
                                    // property as plain text, with no date handling and no
                                    // conditional check.
                                    replacementValue = curDocImg.GetPropByName(sv.PropertyName);
                                    break;
                                }
                            case "receipt":
                                {
                                    if (receipt == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    replacementValue = receipt.GetPropByName(sv.PropertyName);
                                    break;
                                }

                            case "payment":
                            case "receiptpayment":
                                {
                                    if (payment == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    replacementValue = payment.GetPropByName(sv.PropertyName);
                                    break;
                                }
                            case "checkreqeusttype":
                            case "crt":
                                {
                                    if (checkRequestType == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    replacementValue = checkRequestType.GetPropByName(sv.PropertyName);
                                    break;
                                }
                            case "receipttype":
                            case "rt":
                                {
                                    if (receiptType == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    replacementValue = receiptType.GetPropByName(sv.PropertyName);
                                    break;
                                }
                            case "settings":
                            case "setting":
                                {

                                    if (settingsRetriever == null)
                                    {
                                        replacementValue = "";
                                        break;
                                    }

                                    // Looks the property name up as a preference in the settings
                                    // list and trims the result.
                                    replacementValue = settingsRetriever.GetPreference(sv.PropertyName).NullSafeTrim();
                                    break;
                                }
                            case "misc":
                                {
                                    // "time" and "date" both give the current date and time in the
                                    // default culture format. Any other misc name resolves to
                                    // empty.
                                    switch (sv.PropertyName.NullSafeTrimToLower())
                                    {
                                        case "time":
                                        case "date":
                                            {
                                                replacementValue = DateTime.Now.ToString();
                                                break;
                                            }
                                        case "loggedinuserid":
                                            {
                                                if (LoggedInUserId > 0)
                                                    replacementValue = LoggedInUserId.ToString();
                                                break;
                                            }


                                    }
                                    break;
                                }
                            default:
                                {
                                    // VariableName is the whole class-and-property text.
                                    // GetFieldResult returns this marker unchanged, without prefix
                                    // or suffix, so it shows up in the output stamp.
                                    replacementValue = "UNKNOWN FIELD: (" + sv.VariableName + ")";
                                    break;
                                }
                        }
                    }

                    // Applies the field's format, then its prefix and suffix, and trims the
                    // result.
                    replacementValue = sv.GetFieldResult(replacementValue, lookup, users, UseFormatOnce);

                    // Joins the pieces with ", " when more than one value is collected for the
                    // same field.
                    if (!bracketDataValue.IsEmpty())
                        bracketDataValue += ", ";

                    bracketDataValue += replacementValue;
                } while (consolidatedDocs.Count > 0);
                if (UseFormatOnce)
                {
                    bracketDataValue = sv.GetValueWithPrefixSuffix(bracketDataValue);
                }

                // Swaps the same first [ ] pair, brackets included, for the resolved text before
                // looking for the next field.
                stamp = StampVariable.ReplaceField(stamp, bracketDataValue);
                bracketValue = StampVariable.GetField(stamp);
            }

            return stamp;
        }

        /// <summary>
        /// Lighter overload: only document page counts, {CASEID}, the document's own properties,
        /// the clock and county settings. Bracket fields are not processed.
        /// </summary>
        public static string ReplaceStampVariables(string stamp, Document doc, List<Setting> settings)
        {

            var settingsRetriever = new Setting.Retriever(settings);

            if (doc != null)
            {
                stamp = stamp.Replace("{PAGECOUNT}", doc.DocumentImagesCount(DocumentImageType.normal, false).ToString());
                stamp = stamp.Replace("{PAGECOUNT-NONDELETED}", doc.DocumentImagesCount(DocumentImageType.normal, true).ToString());
                stamp = stamp.Replace("{LASTPAGE}", doc.LastPageNumber);

                // {CASEID} is replaced only for a positive CaseId; otherwise the token stays in
                // the text.
                if (doc.CaseId > 0)
                    stamp = stamp.Replace("{CASEID}", doc.CaseId.ToString());

                Type ourtype = doc.GetType();
                PropertyInfo[] theprops = ourtype.GetProperties(BindingFlags.DeclaredOnly |
                                                                 BindingFlags.Public |
                                                                 BindingFlags.Instance);

                foreach (PropertyInfo pi in theprops)
                {
                    stamp = stamp.Replace("{" + pi.Name + "}", doc.GetPropByName(pi.Name));
                }
            }

            stamp = stamp.Replace("{DATETIME}", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt"));
            stamp = stamp.Replace("{TIME}", DateTime.Now.ToString("hh:mm:ss tt"));
            stamp = stamp.Replace("{DATE}", DateTime.Now.ToString("MM/dd/yyyy"));

            if (stamp.ToLower().IndexOf("{county") > -1)
            {
                stamp = stamp.Replace("{COUNTYNAME}", settingsRetriever.GetCountyName());
                stamp = stamp.Replace("{COUNTYTITLE}", settingsRetriever.GetCountyTitle());
                stamp = stamp.Replace("{COUNTYCLERK}", settingsRetriever.GetCountyClerk());
                stamp = stamp.Replace("{COUNTYADDRESS1}", settingsRetriever.GetCountyAddress1());
                stamp = stamp.Replace("{COUNTYADDRESS2}", settingsRetriever.GetCountyAddress2());
                stamp = stamp.Replace("{COUNTYCITY}", settingsRetriever.GetCountyCity());
                stamp = stamp.Replace("{COUNTYSTATE}", settingsRetriever.GetCountyState());
                stamp = stamp.Replace("{COUNTYZIP}", settingsRetriever.GetCountyZip());
                stamp = stamp.Replace("{COUNTYPHONE}", settingsRetriever.GetCountyPhone());
                stamp = stamp.Replace("{COUNTYEMAIL}", settingsRetriever.GetCountyEmail());
            }



            return stamp;
        }

        /// <summary>
        /// Handles only the cashier and payment tokens. Unlike the main overload, it does not
        /// replace {RECEIPTNUMBER}.
        /// </summary>
        public static string ReplaceStampVariables(string text, Receipt receipt, ReceiptPayment payment, List<User> users)
        {

            if (receipt != null)
            {
                text = text.Replace("{CASHIERDATE}", receipt.CashierDate.GetValueOrDefault().ToString("M/d/yyyy"));
                text = text.Replace("{CASHIERDATETIME}", receipt.CashierDate.GetValueOrDefault().ToString("M/d/yyyy h:m:s tt"));
                text = text.Replace("{CASHIERTIME}", receipt.CashierDate.GetValueOrDefault().ToString("h:m:s tt"));

                var user = users.Where(x => x.Id == receipt.CashierByUserId).FirstOrDefault();
                if (user != null)
                {
                    text = text.Replace("{CASHIER}", user.FullName);
                }
                user = null;
            }

            if (payment != null)
            {
                text = text.Replace("{REFNUMBER}", payment.ReferenceNumber);
                text = text.Replace("{DLNUMBER}", payment.ReferenceNumber);
                text = text.Replace("{AMOUNT}", string.Format("{0:C}", payment.PaymentAmount));
            }

            return text;
        }
    }

    public class StampVariable
    {
        private string _field;
        /// <summary>
        /// Parses text such as "[Rcpt #,Receipt.ReceiptNumber,,]". That gives Prefix "Rcpt #",
        /// ClassName "Receipt", PropertyName "ReceiptNumber", and an empty Format and Suffix.
        /// Because the parts are split on commas, a literal comma in a prefix or suffix has to be
        /// written as the word COMMA.
        /// </summary>
        public StampVariable(string field)
        {
            _field = field;
            _field = _field.TrimStart(new char[] { '[' });
            _field = _field.TrimEnd(new char[] { ']' });

            // Split always returns at least one element, so Prefix is always the untrimmed first
            // part.
            string[] args = _field.Split(new char[] { ',' });
            if (args == null || args.Length == 0)
            {
                Prefix = "";
            }
            else
            {
                Prefix = args[0];
            }
            if (args != null && args.Length > 1)
            {
                // With no dot, the class is Case and the property is the whole part. With more
                // than one dot, only the first two segments are used, so "Case.A.B" reads property
                // A.
                VariableName = (args[1] ?? "").Trim();
                ClassName = "Case";
                PropertyName = (args[1] ?? "").Trim();

                string[] varSplit = PropertyName.Split(new char[] { '.' });
                if (varSplit != null && varSplit.Length > 1)
                {
                    ClassName = varSplit[0].NullSafeTrim();
                    PropertyName = varSplit[1].NullSafeTrim();
                }
            }
            else
            {
                ClassName = "";
                PropertyName = "";
            }
            if (args != null && args.Length > 2)
            {
                // Format and Conditional are trimmed, but Prefix and Suffix keep their spaces.
                Format = (args[2] ?? "").Trim();
            }
            else
            {
                Format = "";
            }
            if (args != null && args.Length > 3)
            {
                Suffix = args[3];
            }
            else
            {
                Suffix = "";
            }
            if (args != null && args.Length > 4)
            {
                Conditional = args[4].NullSafeTrim();
            }
            else
            {
                Conditional = "";
            }


        }

        public string Prefix { get; set; }

        public string VariableName { get; set; }

        public string ClassName { get; set; }

        public string PropertyName { get; set; }

        public string Format { get; set; }

        public string Suffix { get; set; }

        public string Conditional { get; set; }

        public string GetFieldResult(string value, LookupListRetriever lookup, List<User> users, bool skipPrefixSuffix = false)
        {
            // Unknown-field markers pass through untouched. An empty value stays empty, with no
            // prefix or suffix.
            if (value.NullSafeTrim().ToUpper().StartsWith("UNKNOWN FIELD"))
            {
                return value;
            }
            if (!value.IsEmpty())
            {
                if (!Format.IsEmpty())
                {
                    // "lookup:Name" swaps the value for the StringValue of the list item whose
                    // ListValue matches it, ignoring case; with no match the result is empty.
                    if (Format.NullSafeTrimToLower().StartsWith("lookup:") && Format.NullSafeTrim().Length > 7 && lookup != null)
                    {
                        var theList = lookup.GetLookups(Format.Substring(7));

                        var retItem = theList.FirstOrDefault(x => string.Compare(value, x.ListValue, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0);


                        value =
                            retItem
                                == null
                                ? string.Empty
                                : retItem.StringValue;
                    }
                    else if (Format.NullSafeTrimToLower().StartsWith("user:") && Format.NullSafeTrim().Length > 5 && lookup != null)
                    {
                        // "user:Prop" treats the value as a user id and returns that user's named
                        // property. An unparsable id becomes 0, and an unknown user gives an empty
                        // string. This branch also needs a non-null lookup.
                        Int64 val = 0;
                        Int64.TryParse(value, out val);
                        var user = users.FirstOrDefault(x => x.Id == val);
                        value = user == null ? string.Empty : user.GetPropByName(Format.Substring(5));
                    }
                    else
                    {
                        value = GetFormattedValue(value);
                    }
                }

                if (!value.IsEmpty() && !skipPrefixSuffix)
                {
                    // For example, value "42" with Prefix "No. " and Suffix "COMMA " becomes "No.
                    // 42, ", which the final Trim turns into "No. 42,".
                    value = Prefix.Replace("COMMA", ",") + value + Suffix.Replace("COMMA", ",");
                }
            }
            return (value ?? "").Trim();
        }

        public string GetValueWithPrefixSuffix(string value)
        {
            if (value.IsEmpty())
            {
                // Wraps already-joined text in the prefix and suffix without trimming; empty input
                // is returned trimmed and unwrapped.
                return value.NullSafeTrim();
            }
            return Prefix.Replace("COMMA", ",") + value + Suffix.Replace("COMMA", ",");
        }

        public string GetFormattedValue(string value)
        {

            // "padleft:6^0" turns "42" into "000042". Without a character after ^, spaces are
            // used. A width that does not parse becomes 0, which leaves the value unchanged.
            if (Format.NullSafeTrimToLower().StartsWith("padleft:") && Format.NullSafeTrim().Length > 8)
            {
                string[] formatParts = Format.Substring(8).Split(new char[] { '^' });

                int padValue = 0;
                Int32.TryParse(formatParts[0], out padValue);

                if (formatParts.Length < 2 || formatParts[1].IsEmpty())
                    return value.PadLeft(padValue);
                else
                    return value.PadLeft(padValue, formatParts[1].ToCharArray()[0]);
            }

            // Same rules as padleft, but the padding goes on the right.
            if (Format.NullSafeTrimToLower().StartsWith("padright:") && Format.NullSafeTrim().Length > 9)
            {
                string[] formatParts = Format.Substring(9).Split(new char[] { '^' });

                int padValue = 0;
                Int32.TryParse(formatParts[0], out padValue);

                if (formatParts.Length < 2 || formatParts[1].IsEmpty())
                    return value.PadRight(padValue);
                else
                    return value.PadRight(padValue, formatParts[1].ToCharArray()[0]);
            }

            DateTime dateValue;
            DateTime.TryParse(value, out dateValue);

            decimal decimalValue;
            decimal.TryParse(value, out decimalValue);

            // A property name containing "date" always uses date formatting. A value that does not
            // parse as a date formats DateTime.MinValue.
            if ((PropertyName ?? "").Trim().ToLower().IndexOf("date") > -1)
            {
                return dateValue.ToString(this.Format);
            }

            // Otherwise a value that parses as a date but not as a non-zero number is formatted as
            // a date. Everything else is formatted as a decimal, so "1234.5" with "N2" gives
            // "1,234.50" in an en-US culture, and non-numeric text formats as zero.
            if (decimalValue == 0M && dateValue != DateTime.MinValue)
            {
                return dateValue.ToString(this.Format);
            }

            return decimalValue.ToString(this.Format);
        }

        /// <summary>
        /// Retrieve a stamp's variable fiels (field)
        ///
        /// Fields are location between square brackets, to allow multiple fields between
        /// brackets a delimiter of ',' is used.  Field format syntax is:
        ///
        /// [Preceeding Text,szTableOrVariableName,FormatString,Following Text,Conditional]
        /// </summary>        
        public static string GetField(string data)
        {
            // Uses the first '[' and the first ']'. If that ']' does not come after the '[', it
            // returns an empty string, which ends the field loop.
            int i = data.IndexOf('[');
            int j = data.IndexOf(']');

            if ((i > -1) && (j > i))
                return data.Substring(i + 1, j - i - 1);
            else
                return "";
        }

        /// <summary>
        /// Replaces a field (variable) with its replacementValue.
        /// </summary>        
        public static string ReplaceField(string data, string newValue)
        {
            // Finds the pair with the same rule as GetField, so it replaces exactly the field that
            // GetField returned; text without a valid pair comes back unchanged.
            int i = data.IndexOf('[');
            int j = data.IndexOf(']');

            string preceeding = "";
            string following = "";

            if ((i > -1) && (j > i))
            {
                if (i > 0)
                    preceeding = data.Left(i);

                following = data.Substring(j + 1);

                return preceeding + newValue + following;
            }
            else
                return data;
        }


    }
}
