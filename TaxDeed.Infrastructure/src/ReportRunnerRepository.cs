/*
 * Turns a report's stored SQL text into a runnable query and returns its result as a DataTable.
 * Each report parameter that is required or has a value is written into the text as a literal. Any
 * other parameter is replaced by its default empty value plus an always-true "or 1=1" condition,
 * so its filter no longer restricts rows. Next the text gets the logged-in user id set by Init,
 * and "where pa.id = pa.id" can be narrowed to one party address. The text then runs through a
 * SqlDataAdapter on the context's connection, and files named in an image_path column are loaded
 * into image_stream.
 */
using System;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.DBContext;
using TaxDeed.Domain.UnitofWork;
using System.Transactions;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace TaxDeed.Infrastructure.Repositories
{
    public class ReportRunnerRepository : IReportRunnerRepository
    {
        IDBContext _dbContext;
        private long _loggedinUserId;

        public ReportRunnerRepository(IDBContext dbContext)
        {
            _dbContext = dbContext;
        }

        public IUnitofWork UnitofWork
        {
            get { return _dbContext; }
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
        }

        /// <summary>
        /// Returns null for blank report text. Each substitution lowercases the whole SQL and
        /// line-level replacement lowercases it once more at the end, so the query that runs,
        /// including literals and inserted values, is all lower case.
        /// </summary>
        public DataTable GetReportDataTable(Report report)
        {
            string reportSQL = report.ReportText.NullSafeTrim();
            if (reportSQL.IsEmpty())
                return null;

            // Replace ReportParameter Parameters
            DataTable reportDataTable = new DataTable();

            // setting parameters with values
            foreach (ReportParameter rp in report.ReportParameters)
            {
                if (rp.Required == true || rp.HasValue)
                {
                    // A comma-separated party address value becomes an IN list of the parts that
                    // parse as long: "12, x, 15" gives "12,15", so "pa.id =@partyaddressid"
                    // becomes "pa.id IN (12,15)". The three Replace calls cover zero, one or two
                    // spaces after "=".
                    if (rp.Parameter.NullSafeTrimToLower() == "partyaddressid"
                        && rp.ParamValue.NullSafeTrim().Contains(","))
                    {
                        long partyAddressId;
                        string partyAddressIds = string.Join(",", rp.ParamValue.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out partyAddressId)));
                        reportSQL = reportSQL.ToLower().Replace("=" + "@" + rp.Parameter.ToLower(), " IN (" + partyAddressIds + ")");
                        reportSQL = reportSQL.ToLower().Replace("= " + "@" + rp.Parameter.ToLower(), " IN (" + partyAddressIds + ")");
                        reportSQL = reportSQL.ToLower().Replace("=  " + "@" + rp.Parameter.ToLower(), " IN (" + partyAddressIds + ")");
                    }
                    // Handles every remaining occurrence, which after the IN rewrite means any not
                    // preceded by "=".
                    reportSQL = ReplaceParameterValue(reportSQL.ToLower(), "@" + rp.Parameter.ToLower(), rp.ParamValue); 
                }
                else
                {
                    // A quoted placeholder such as "col = '@city'" becomes "col = 'def' or 1=1 or
                    // '1'=''", with "def" standing for the default empty value. The closing quote
                    // from the text ends the added '1'=' comparison.
                    string strFind = "'@" + rp.Parameter.ToLower();
                    int iIndex = IndexOfPlaceholder(reportSQL.ToLower(), strFind);
                    while (iIndex > -1)
                    {
                        reportSQL = reportSQL.ToLower().Left(iIndex) + "'" + rp.GetDefaultEmptyValue() + "' or 1=1 or '1'='" + reportSQL.ToLower().Substring(iIndex + strFind.Length);
                        iIndex = IndexOfPlaceholder(reportSQL, strFind);
                    }

                    strFind = "@" + rp.Parameter.ToLower();
                    iIndex = IndexOfPlaceholder(reportSQL.ToLower(), strFind);
                    bool bInsideBracket = false;
                    // Looks at the ten characters before the first unquoted occurrence; if the
                    // last non-blank one is "(", as in "in (@ids)", the placeholder is treated as
                    // a bracketed list for every occurrence.
                    if (iIndex > 10)
                    {
                        bInsideBracket = reportSQL.Substring(iIndex - 10, 10).Trim().Right(1) == "(";
                    }

                    if (bInsideBracket == true)
                    {
                        // "in (@ids)" becomes "in (def) OR 1=1 ", where "def" is the default empty
                        // value; the three forms allow zero to two spaces before ")".
                        reportSQL = reportSQL.ToLower().Replace("@" + rp.Parameter.ToLower() + ")", rp.GetDefaultEmptyValue() + ") OR 1=1 ");
                        reportSQL = reportSQL.ToLower().Replace("@" + rp.Parameter.ToLower() + " )", rp.GetDefaultEmptyValue() + ") OR 1=1 ");
                        reportSQL = reportSQL.ToLower().Replace("@" + rp.Parameter.ToLower() + "  )", rp.GetDefaultEmptyValue() + ") OR 1=1 ");
                    }
                    else
                    {
                        // The lookahead stops "@date" from also rewriting the start of
                        // "@datefrom".
                        reportSQL = Regex.Replace(reportSQL.ToLower(), Regex.Escape("@" + rp.Parameter.ToLower()) + @"(?!\w)", m => rp.GetDefaultEmptyValue() + " OR 1=1 ");
                    }
                }
            }

            reportSQL = reportSQL.ToLower().Replace("@systemloggedinuserid", _loggedinUserId.ToString());
            if (report.FilterReportByPartyAddressID > 0)
            {
                // Matches only this exact lower-case text, which the lowercasing above makes
                // case-insensitive in the stored report.
                reportSQL = reportSQL.Replace("where pa.id = pa.id", "where pa.id = " + report.FilterReportByPartyAddressID);
            }
            // The cast throws InvalidCastException unless the context's connection is a
            // SqlConnection.
            var sqlConn = (System.Data.SqlClient.SqlConnection)_dbContext.DataBase.Connection;

            using (var adapter = new System.Data.SqlClient.SqlDataAdapter(reportSQL, sqlConn))
            {
                // Timeout in seconds for the report query.
                adapter.SelectCommand.CommandTimeout = 360;
                using (var dataSet = new DataSet())
                {
                    adapter.Fill(dataSet, "results");
                    adapter.Dispose();

                    reportDataTable = dataSet.Tables[0];

                    SetImageBlobsInDataSet(reportDataTable);
                    return reportDataTable;
                }
            }
        }

        private static string ReplaceParameterValue(string sql, string placeholder, string value)
        {
            string escaped = value.Replace("'", "''");
            var result = new StringBuilder();
            bool insideLiteral = false;
            int i = 0;
            while (i < sql.Length)
            {
                // Matches only the whole name: the next character must be missing or not a letter,
                // digit or underscore.
                if (string.CompareOrdinal(sql, i, placeholder, 0, placeholder.Length) == 0
                    && (i + placeholder.Length >= sql.Length
                        || !(char.IsLetterOrDigit(sql[i + placeholder.Length]) || sql[i + placeholder.Length] == '_')))
                {
                    // Inside a literal the value goes in bare. Outside one, a numeric list such as
                    // "1,2" is also bare, and anything else is wrapped in quotes.
                    result.Append(insideLiteral || IsNumericList(value) ? escaped : "'" + escaped + "'");
                    i += placeholder.Length;
                    continue;
                }
                if (sql[i] == '\'')
                    insideLiteral = !insideLiteral;
                result.Append(sql[i]);
                i++;
            }
            return result.ToString();
        }

        // A placeholder matches only where the parameter name ends, so "@date" does not match
        // the start of "@datefrom".
        private static int IndexOfPlaceholder(string sql, string placeholder)
        {
            // Case-sensitive search, which is why callers pass lowercased text.
            Match match = Regex.Match(sql, Regex.Escape(placeholder) + @"(?!\w)");
            return match.Success ? match.Index : -1;
        }

        /// <summary>
        /// Every comma-separated part must parse as an invariant-culture decimal: "1, 2.5" and
        /// "1e3" pass, while "" and "1,,2" fail on the empty part.
        /// </summary>
        private static bool IsNumericList(string value)
        {
            foreach (string part in value.Split(','))
            {
                decimal number;
                if (!decimal.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing unless both image_path and image_stream columns exist. A DBNull path
        /// converts to an empty string and is skipped.
        /// </summary>
        public static void SetImageBlobsInDataSet(DataTable dt)
        {
            if (dt == null)
                return;

            var imagePathColumn = dt.Columns["image_path"];
            if (imagePathColumn == null)
                return;

            var imageStreamColumn = dt.Columns["image_stream"];
            if (imageStreamColumn == null)
                return;

            foreach (DataRow row in dt.Rows)
            {
                string path = Convert.ToString(row["image_path"]);
                LoadImage(row, "image_stream", path);
            }
        }

        /// <summary>
        /// Leaves the cell unchanged for a blank path, a missing file or any exception while
        /// reading.
        /// </summary>
        public static void LoadImage(DataRow objDataRow, string sImageField, string sFilePath)
        {
            if (sFilePath == null || sFilePath.Trim() == string.Empty)
            {
                return;
            }
            try
            {
                if (!System.IO.File.Exists(sFilePath))
                {
                    return;
                }
                objDataRow[sImageField] = System.IO.File.ReadAllBytes(sFilePath);
            }
            catch (Exception)
            {
            }
        }
    }
}
