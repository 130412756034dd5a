/*
 * Plain data holder for a submit result: success flag, errors, cross-reference number, transaction
 * id and submitted package XML.
 */
namespace TaxDeed.Domain.Entities
{
	public class ERecordSubmitReturn 
	{
        public ERecordSubmitReturn() {          
        }

        public bool Success { get; set;}

        public string Errors{ get; set;}

        public string CrossRefNumber { get; set;}

        public long TransactionID { get; set;}

        public string PackageSubmittedXML { get; set; }
    }
}
