/*
 * Plain data holder for a receive result: success and not-ready flags, error text, transaction id,
 * recording references, the received package XML and any images.
 */
using System;
using System.Collections.Generic;

namespace TaxDeed.Domain.Entities
{
	public class ERecordReceiveReturn 
	{
        public ERecordReceiveReturn() {
            // Images starts as an empty list, so callers can add or iterate without a null check.
            Images = new List<ERecordReceiveImage>();
        }

        public bool Success { get; set;}

        public bool NotReady { get; set; }

        public string Errors { get; set;}

        public long TransactionID { get; set;}

        public string CFN { get; set;}

        public string Book { get; set;}

        public string Page { get; set;}

        public string BookType { get; set; }

        public DateTime RecordDate  { get; set;}

        public string PackageReceivedXML { get; set; }

        public List<ERecordReceiveImage> Images { get; set; }
    }
}
