/*
 * Wraps the infrastructure trace logger with overloads that append case or document identifiers to
 * a message before writing it. Missing objects leave their fields blank, so a null case or
 * document still produces one log line.
 */
using System;
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;

namespace TaxDeed.Domain
{
    public static class TraceLogging
    {
        public static void LogInfo(string info, Case caseItem)
        {
            string msg = "";
            string id = "";
            string caseNo = "";
            if (caseItem != null)
            {
                id = caseItem.Id.ToString();
                // The case number is trimmed so padding does not appear in the log.
                caseNo = caseItem.CaseNumber.NullSafeTrim();
            }
            msg = String.Format("{0} - Case ID:{1} CaseNumber #:{2}", info, id, caseNo);
            TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo(msg);
        }

        public static void LogInfo(string info, Document doc, DocumentImage docimg)
        {
            string msg = "";
            string docid = "";
            string caseid = "";
            string seq = "";
            string type = "";
            string path = "";
            string bytes = "";
            if (doc != null)
            {
                docid = doc.Id.ToString();
                // A null CaseId is logged as 0, not blank.
                caseid = doc.CaseId.GetValueOrDefault().ToString();
            }
            else if (docimg != null)
            {
                // Without a document the id comes from the image, and the case id stays blank.
                docid = docimg.DocumentId.ToString();
            }
            if (docimg != null)
            {
                seq = docimg.ImageSequence.GetValueOrDefault().ToString();
                type = docimg.ImageType.NullSafeTrim();
                // Share and path are joined with no separator, so the share value must supply its
                // own.
                path = docimg.ImageShare + docimg.ImagePath;
                // The byte count is logged only when image bytes are held in memory; otherwise it
                // is blank.
                if (docimg.TempImageBytes != null)
                {
                    bytes = docimg.TempImageBytes.Length.ToString();
                }
            }
            msg = String.Format("{0} - Case ID:{1} Doc Id={2} Seq={3} imgtype={4} path={5} bytes={6}", info, caseid, docid, seq, type, path, bytes);
            TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo(msg);
        }
        public static void LogInfo(string info)
        {
            TaxDeed.Infrastructure.CrossCutting.Utilities.Logging.TraceLogging.LogInfo(info);
        }
    }
}
