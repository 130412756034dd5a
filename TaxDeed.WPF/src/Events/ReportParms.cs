/*
 * Plain data holder for four report values, all strings. Create and the constructor perform the
 * same assignments, and every property stays settable afterwards. CaseIds is one string, not a
 * collection.
 */
namespace TaxDeed.WPF.Events
{
    public class ReportParms
    {
        public static ReportParms Create(string programcontrol, string reportParm, string reportValue, string caseIds)
        {
            return new ReportParms(programcontrol, reportParm, reportValue,caseIds);
        }

        public ReportParms(string programcontrol, string reportParm, string reportValue, string caseIds)
        {
            ProgramControl = programcontrol;
            ReportParm = reportParm;
            ReportValue = reportValue;
            CaseIds = caseIds;
        }

        public string ProgramControl { get; set; }
        public string ReportParm { get; set; }
        public string ReportValue { get; set; }
        public string CaseIds { get; set; }
    }
}
