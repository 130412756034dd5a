/*
 * Imports scanned files into cases from two sources and reports what happened. For tax collector
 * files, the file name is split by a configured delimiter and matched to a configured format with
 * the same number of parts. The first case number, tax collector number or certificate token in
 * that format drives a search that reuses a recent case or creates a new one. The file's pages are
 * then added as one new document, stamped and saved, and the file is archived. For mail returns,
 * CheckToDoMailIntegrationWork loads a mail return collection from the import folder and passes
 * each TIF or PDF file to ProcessMailImportFile. That method finds the case from the file's
 * reference, appends the pages to a matching saved document or a new one, saves after each page,
 * then archives or deletes the file. Status lines from each file are joined and emailed. The
 * document types, reports and image save settings are loaded on first use and kept in fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using TaxDeed.Infrastructure.CrossCutting.Utilities;

using TaxDeed.Infrastructure.CrossCutting.Annotate;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;

namespace TaxDeed.Application.Custom
{
    public partial class CaseManagementService : ICaseManagementService
    {
        #region Tax Collector
        /// <summary>
        /// Returns a one-line status ending in a newline, so a caller can join several results into
        /// one email body.
        /// </summary>
        private string ProcessTaxCollectorFile(string file)
        {
            string filename = Path.GetFileNameWithoutExtension(file);
            string fileExt = Path.GetExtension(file);

            byte[] fileBytes = null;
            // The extension is trimmed and lowercased before the check, so ".PDF" is converted
            // too. Every other extension is read as raw bytes.
            if(fileExt.NullSafeTrimToLower() == ".pdf"){
                fileBytes = PDFConverter.GetTifFromPDF(File.ReadAllBytes(file));
            }else{
                fileBytes = File.ReadAllBytes(file);
            }

            // Only a null byte array reaches the else branch. In that case nothing is saved and
            // the file stays in the source folder.
            if (fileBytes != null)
            {
                List<byte[]> images = fileBytes.ToSinglePages();

                //Documents
                string docTypeDescription;
                bool isNewCase;
                // Finds or creates the case and sets the document description from the file name.
                // isNewCase only changes the wording of the log and status text.
                Case theCase = GetCaseByTaxCollectorFileName(filename, out docTypeDescription, out isNewCase);
               
                Document document = new Document();
                document.CreateDate = DateTime.Now;
                document.Description = docTypeDescription;
                // Imported pages are always filed under the document type whose ProgramControl is
                // "misc".
                document.DocumentTypeId = DocumentTypes.Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
                // The sequence is taken before the Add, so a case that already has 3 documents
                // gives the new one sequence 4.
                document.Sequence = theCase.Documents.Count + 1;
                theCase.Documents.Add(document);

                // Each single page becomes one image on the document, in page order, and all pages
                // use the same cached save settings.
                foreach (byte[] b in images)
                {
                    IImage image = document.CreateNewImage();
                    image.SetImageBytes(b, GetSaveProps());
                }

                // Stamping runs after all pages are attached and before Save, and the returned
                // document replaces the local reference used afterwards.
                document = _imageManagementService.StampDocumentImage(theCase, document);

                theCase.DontResetDBSynch = true;
                Save(theCase);

                string headerMsg = "Case Opened";
                if (isNewCase)
                {
                    headerMsg = "Case Created";
                }

                WriteToCaseManagementLog(string.Format("ProcessTaxCollectorFile: {0}: {1} Document Added: {2}  from File: '{3}{4}", headerMsg, theCase.CaseNumber, docTypeDescription, filename, fileExt), false);

                // Archiving happens only when the path is configured and the folder exists.
                // Otherwise the processed file is left where it was.
                if (!Setting.TaxCollectorArchiveUNCPath.IsEmpty())
                {
                    if (Directory.Exists(Setting.TaxCollectorArchiveUNCPath))
                    {
                        // The path is joined by plain concatenation, so the setting must end with
                        // a separator: "\\srv\arch\" plus "A_1" plus ".tif" gives
                        // "\\srv\arch\A_1.tif".
                        string archiveFileName = Setting.TaxCollectorArchiveUNCPath + filename + fileExt;
                        // An earlier archived file with the same name is deleted first, so
                        // File.Move does not fail on an existing target.
                        if (File.Exists(archiveFileName))
                        {
                            File.Delete(archiveFileName);
                        }
                        File.Move(file, archiveFileName);
                        WriteToCaseManagementLog(string.Format("ProcessTaxCollectorFile: Archived file to: {0}", archiveFileName), false);
                    }
                }

                return string.Format("{0}: {1} Document Added: {2}  from File: '{3}{4}'\n", headerMsg, theCase.CaseNumber, docTypeDescription, filename, fileExt);
            }
            else
            {
                WriteToCaseManagementLog(string.Format("ProcessTaxCollectorFile: 0 byte file found: {0}", file), false);
                return string.Format("ProcessTaxCollectorFile: 0 byte file found: {0}\n", file);
            }
        }

        

        /// <summary>
        /// Sends nothing when there are no SMTP settings or the server is blank. The same
        /// configured list is passed as both address arguments.
        /// </summary>
        private void SendTaxCollectorImportStatusEmail(string message)
        {
            SMTPSettings smtp = Setting.GetSMTPSettings();
            if(smtp == null || smtp.Server.IsEmpty()){ return; }

            EmailClient.SendEmail(Setting.TaxCollectorImportStatusEmailList, Setting.TaxCollectorImportStatusEmailList, "Tax Collector Import Status", message, smtp, false);
        }

        /// <summary>
        /// Worked example with '_' as the delimiter and the formats
        /// "{CaseNumber}_{DocTypeDescription}|{TaxCollectorNumber}_{Owner}_{SaleDate}": the name
        /// "2023123_Notice" has 2 parts, so the first format applies. That searches by case number
        /// "2023123", and "Notice" becomes the document description.
        /// </summary>
        private Case GetCaseByTaxCollectorFileName(string filename, out string docTypeDescription, out bool created)
        {
            created = false;
            // Format tokens and file name parts are matched by position, so the chosen format must
            // have exactly as many parts as the name.
            string[] parts = filename.Split(Setting.TaxCollectorFileNameDelimiter);
            string tcFormat = GetTaxCollectorFormat(parts.Length);
            string[] fileParts = tcFormat.Split(Setting.TaxCollectorFileNameDelimiter);

            int i = 0;

            string docTypeValue = "";
            SearchFilter sf = new SearchFilter();
            bool searchByValue = false;
            foreach (string fp in fileParts)
            {
                i++;
                docTypeValue = parts[i - 1];
                // Braces are removed and the token is lowercased, so "{CaseNumber}" and
                // "casenumber" are treated the same.
                switch (fp.NullSafeTrimToLower().Replace("{", "").Replace("}", ""))
                {
                    case "taxcollectornumber":
                        sf.SearchType = SearchTypeEnum.Taxcollector;
                        sf.TaxCollectorNumber = docTypeValue;
                        searchByValue = true;
                        break;
                    case "casenumber":
                        sf.SearchType = SearchTypeEnum.Case;
                        sf.CaseNumber = docTypeValue;
                        searchByValue = true;
                        break;
                    case "taxcertificatenumber":
                        sf.SearchType = SearchTypeEnum.Taxcertificate;
                        sf.CertificateNumber = docTypeValue;
                        searchByValue = true;
                        break;
                }
                // Only the first search token found sets the filter. Any later search tokens in
                // the format do not affect the search.
                if (searchByValue) { break; }
            }

            Case theCase = null;
            List<SearchResult> srs = null;
            // With no search token in the format, theCase stays null and a new case is created
            // below.
            if (searchByValue)
            {
                srs = _searchService.GetSearchResults(sf);
                if(srs.Count > 0){
                    // With a single hit, the case is reused unless its own CreateDate is older
                    // than the month limit. With a 6-month limit checked mid-June, a case created
                    // the previous mid-December or earlier is dropped and a new case is created.
                    if(srs.Count == 1){
                        theCase = GetCaseAndReceiptsById(srs[0].CaseId);

                        if (Setting.TaxCollectorMonthsCheckToCreateNewCase > 0)
                        {//If the Case Create Date has surplus date that is past the month check limit, then create new case
                            DateTime minDate = DateTime.Now.AddMonths(-1 * Setting.TaxCollectorMonthsCheckToCreateNewCase);
                            if (theCase.CreateDate.Date < minDate.Date) { theCase = null; }
                        }
                    }else{

                        //Multiple results, lets grab the one with most recent date that is after the month check limit
                        SearchResult sr = srs.OrderByDescending(t => t.CreateDate.GetValueOrDefault()).ElementAt(0);

                        // With several hits, the newest result by CreateDate is picked, and a null
                        // date counts as DateTime.MinValue. With a month limit, that case is used
                        // only if its date is on or after the cutoff. Otherwise theCase stays null
                        // and a new case is created.
                        if (Setting.TaxCollectorMonthsCheckToCreateNewCase > 0)
                        {//If the Case Create Date has surplus date that is past the month check limit, then create new case
                            DateTime minDate = DateTime.Now.AddMonths(-1 * Setting.TaxCollectorMonthsCheckToCreateNewCase);
                            if (sr.CreateDate.GetValueOrDefault().Date >= minDate.Date) { theCase = GetCaseAndReceiptsById(sr.CaseId); }
                        }else{//if we do not use the month check limit, then we will always use the most recent case from the results
                            theCase = GetCaseAndReceiptsById(sr.CaseId);
                        }
                    }
                }
            }

            

            // The default description is kept unless the format has a DocTypeDescription token.
            docTypeDescription = "Tax Collector Document";//Description of Document that is entered
            if (theCase == null)
            {//create case
                string newCaseNum = "";
                // When EnterNewCaseNumbers is off, newCaseNum stays empty and CreateNewCase gets
                // "".
                if (Setting.EnterNewCaseNumbers)
                {
                    switch (sf.SearchType)
                    {
                        case SearchTypeEnum.Case:
                            newCaseNum = sf.CaseNumber;
                            break;
                        case SearchTypeEnum.Taxcertificate:
                            newCaseNum = sf.CertificateNumber;
                            break;
                        case SearchTypeEnum.Taxcollector:
                            newCaseNum = sf.TaxCollectorNumber;
                            break;
                    }

                    // A hyphen is inserted only when the formats differ, the case number format
                    // with its hyphens removed equals the import format, and the import format
                    // mentions a year. Example: case format "{year}-{seq}" with import format
                    // "{year}{seq}".
                    if (Setting.GetCaseNumberFormat().NullSafeTrimToLower() != Setting.TaxCollectorImportCaseNumberFormat.NullSafeTrimToLower()
                    && Setting.GetCaseNumberFormat().NullSafeTrimToLower().Replace("-", "") == Setting.TaxCollectorImportCaseNumberFormat.NullSafeTrimToLower()
                    && Setting.TaxCollectorImportCaseNumberFormat.ToLower().IndexOf("year") > -1)
                    {//Add the "-" to the case number that is entered
                        int yearCharCount = 4;
                        // A "2dyear" token means a two-character year. Otherwise the year is taken
                        // as four characters.
                        if (Setting.TaxCollectorImportCaseNumberFormat.ToLower().IndexOf("2dyear") > -1) { yearCharCount = 2; }

                        // A number no longer than the year part, such as "2023", is left unchanged
                        // because there is nothing to split.
                        if(newCaseNum.Length >= yearCharCount + 1){
                            // If the import format has no "seq", IndexOf returns -1, the year
                            // never sorts first, and the year-at-end branch is used.
                            if (Setting.TaxCollectorImportCaseNumberFormat.ToLower().IndexOf("year") < Setting.TaxCollectorImportCaseNumberFormat.ToLower().IndexOf("seq"))
                            {//year is beginning of case number
                                // Year first: "2023123" becomes "2023-123", or with a
                                // two-character year, "23123" becomes "23-123".
                                newCaseNum = newCaseNum.Substring(0, yearCharCount) + "-" + newCaseNum.Substring(yearCharCount);
                            }
                            else
                            {//year is at end of case number
                                newCaseNum = newCaseNum.Left(newCaseNum.Length - yearCharCount) + "-" + newCaseNum.Right(yearCharCount);
                            }
                        }
                    }
                }

                // created tells the caller that this case did not exist before the import.
                theCase = CreateNewCase(newCaseNum);
                created = true;

                //using fileparts again to set case properties
                i = 0;
                // Every remaining format token that is not ignore, casenumber or doctypedescription
                // is written onto the new case by property name. Tokens ending in "date" are set only when
                // the value parses as a date, and other values are skipped.
                foreach (string fp in fileParts)
                {
                    i++;
                    docTypeValue = parts[i - 1];
                    switch (fp.NullSafeTrimToLower().Replace("{", "").Replace("}", ""))
                    {
                        case "ignore":
                        case "casenumber":
                            break;
                        case "doctypedescription":
                            docTypeDescription = docTypeValue;
                            break;
                        default:

                            // The date check uses the token name with braces removed, so
                            // "{SaleDate}" is treated as a date. A value that does not parse
                            // leaves the property unset.
                            if (fp.Replace("{", "").Replace("}", "").ToLower().EndsWith("date"))
                            {
                                DateTime dt;
                                if (DateTime.TryParse(docTypeValue, out dt))
                                {
                                    // The property name keeps the token's original casing without
                                    // braces. Search tokens other than casenumber, such as
                                    // TaxCollectorNumber, also reach this default case and are
                                    // written onto the new case.
                                    theCase.SetPropByName(fp.Replace("{", "").Replace("}", ""), dt);
                                }
                            }
                            else
                            {
                                theCase.SetPropByName(fp.Replace("{", "").Replace("}", ""), docTypeValue);
                            }
                            break;
                    }
                }
                // The new case is saved here before any document is attached. The caller saves it
                // again after adding the imported document.
                Save(theCase);
            }
            else
            {
                // An existing case is not changed from the file name. Only the DocTypeDescription
                // token, if present, is read, and the method returns at the first one.
                i = 0;
                foreach (string fp in fileParts)
                {
                    i++;
                    docTypeValue = parts[i - 1];
                    if (fp.NullSafeTrimToLower().Replace("{", "").Replace("}", "") == "doctypedescription")
                    {
                        docTypeDescription = docTypeValue;
                        return theCase;
                    }
                }
            }

            return theCase;
        }

        /// <summary>
        /// Formats are separated by '|'. The first format whose part count equals numParts wins,
        /// and "" is returned when none matches.
        /// </summary>
        private string GetTaxCollectorFormat(int numParts)
        {
            string[] forms = Setting.TaxCollectorFileFormats.Split('|');
            foreach (string form in forms)
            {
                string[] fileParts = form.Split(Setting.TaxCollectorFileNameDelimiter);
                if(fileParts.Length == numParts){
                    return form;
                }
            }
            return "";
        }

        #endregion

        /// <summary>
        /// Created from Setting.Prefs on the first call and then reused for every image this
        /// service instance saves.
        /// </summary>
        public DocumentImageSaveProps GetSaveProps()
        {
            if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(Setting.Prefs);
            }

            return _diProps;
        }


        #region Lists

        /// <summary>
        /// Loaded from the repository once per service instance. Later calls return the same list
        /// without reloading it.
        /// </summary>
        public List<TaxDeed.Domain.Entities.DocumentType> DocumentTypes
        {
            get
            {
                if (_documentTypes == null)
                {
                    _documentTypes = _documentTypeRepository.GetAll();
                }
                return _documentTypes;
            }
        }
        #endregion

        #region Mail Return

        /// <summary>
        /// Cached the same way. It maps report ids found in mail references to document
        /// descriptions.
        /// </summary>
        public List<Report> Reports
        {
            get
            {
                if (_reports == null)
                {
                    _reports = _reportRepository.GetAll();
                }
                return _reports;
            }
        }

        /// <summary>
        /// Each step that stops early logs its reason. Exceptions are caught here, so one bad file
        /// stops the remaining files but does not reach the caller.
        /// </summary>
        public void CheckToDoMailIntegrationWork()
        {
            WriteToCaseManagementLog("CheckToDoMailIntegrationWork: Start");
            string messageText = "";
            try
            {
                if (Setting.MailImportUNCPath.IsEmpty())
                {
                    WriteToCaseManagementLog("CheckToDoMailIntegrationWork: MailImportUNCPath is blank");
                    WriteToCaseManagementLog("CheckToDoMailIntegrationWork: End");
                    return;
                }

                if (!Directory.Exists(Setting.MailImportUNCPath))
                {
                    WriteToCaseManagementLog($"CheckToDoMailIntegrationWork: MailImportUNCPath: {Setting.MailImportUNCPath} does not exist.");
                    WriteToCaseManagementLog("CheckToDoMailIntegrationWork: End");
                    return;
                }

                // Load the CSV File into Object
                MailReturnCollection mailReturn = MailReturnCollection.LoadMailReturnCollection(Setting.MailImportUNCPath);
                // Image files are processed only when the collection has items. With no mail
                // return data, the image files are left untouched.
                if (mailReturn.HasItems)
                {
                    //Gets files in directory that are TIF or PDF
                    var files = Directory.EnumerateFiles(Setting.MailImportUNCPath).Where(file => file.ToLower().EndsWith("tif") || file.ToLower().EndsWith("pdf")).ToList();
                    // The filter compares lowercase suffixes, so "a.TIF" and "a.pdf" are included
                    // but "a.tiff" is not.
                    WriteToCaseManagementLog($"CheckToDoMailIntegrationWork: Found {files.Count} files");

                    //Delete any mail returns that do not possess images
                    if (files.Count == 0)
                    {
                        // When there are no images, each mail return item's own file is archived,
                        // or deleted if no usable archive folder is configured. No status email
                        // follows, because no file text is produced.
                        foreach (MailReturns ci in mailReturn.MailReturnItems)
                        {
                            if (!Setting.MailArchiveUNCPath.IsEmpty() && Directory.Exists(Setting.MailArchiveUNCPath))
                            {
                                //Archive the file
                                string archiveFileName = Setting.MailArchiveUNCPath + Path.GetFileName(ci.File);
                                if (File.Exists(archiveFileName))
                                {
                                    File.Delete(archiveFileName);
                                }
                                File.Move(ci.File, archiveFileName);
                                WriteToCaseManagementLog($"ProcessMailImportFile: Archived file to: {archiveFileName}");
                            }
                            else
                            {//Delete the file
                                File.Delete(ci.File);
                            }
                        }
                    }

                    int i = 0;
                    foreach (string file in files)
                    {
                        i++;
                        WriteToCaseManagementLog($"CheckToDoMailIntegrationWork: {i} of {files.Count}: {file}");
                        // Files are processed in enumeration order, and each status line is
                        // appended to the email body.
                        messageText += ProcessMailImportFile(file, mailReturn);
                    }

                    // The email is sent only when at least one file produced text.
                    if (!messageText.IsEmpty())
                    {
                        SendMailImportStatusEmail(messageText);
                    }
                }
                else
                {
                    WriteToCaseManagementLog("CheckToDoMailIntegrationWork: No Mail Return CSV Files Found");
                }

            }
            catch (Exception ex)
            {
                // After logging the error, the partial status plus the exception text is emailed,
                // but only if some file already produced output. Any failure in that email is
                // swallowed so the finally block still logs the end.
                WriteToCaseManagementLog("CheckToDoMailIntegrationWork: Error: " + ex.ToString(), false, true);

                try
                {
                    if (!messageText.IsEmpty())
                    {
                        messageText += ex.ToString();
                        SendMailImportStatusEmail(messageText);
                    }
                }
                catch {}
            }
            finally
            {
                WriteToCaseManagementLog("CheckToDoMailIntegrationWork: End");
            }
        }

       
        /// <summary>
        /// Same rules as the tax collector email, using the mail import list and subject.
        /// </summary>
        private void SendMailImportStatusEmail(string message)
        {
            SMTPSettings smtp = Setting.GetSMTPSettings();
            if (smtp == null || smtp.Server.IsEmpty()) { return; }

            EmailClient.SendEmail(Setting.MailImportStatusEmailList, Setting.MailImportStatusEmailList, "Mail Import Status", message, smtp, false);
        }

        /// <summary>
        /// The file's reference is split on '_'. Part 0 is the case id and part 2, if present, is a
        /// report id. For "1045_x_7", case 1045 is loaded and the description of report 7 replaces
        /// "Returned Mail".
        /// </summary>
        public Case GetCaseByMailFileName(string file, MailReturnCollection mailReturn, out string docTypeDescription)
        {
            docTypeDescription = "Returned Mail";//default

            string caseReference = mailReturn.GetCaseReference(file);

            if (caseReference.IsEmpty())
            {
                WriteToCaseManagementLog($"GetCaseByMailFileName: Could not find case refnum from File: {file}");
                return null;
            }

            string[] caseRefNumParts = caseReference.Split(new char[] { '_' });
            if (caseRefNumParts.Length > 0)
            {
                string caseIdstring = caseRefNumParts[0];
                long caseId = 0;
                // A part that does not parse leaves caseId at 0, and that 0 is passed to the
                // lookup.
                long.TryParse(caseIdstring, out caseId);
                Case theCase = GetCaseAndReceiptsById(caseId);
                if (theCase == null)
                {
                    WriteToCaseManagementLog($"GetCaseByMailFileName: Could not find case from refnum: {caseReference} from File: {file}");
                }
                else
                {
                    // With fewer than three parts, the default "Returned Mail" description is
                    // kept.
                    if (caseRefNumParts.Length > 2)
                    {
                        //get doc type description
                        //Identify Document Type id
                        string dtidstring = caseRefNumParts[2];
                        long dtid = 0;
                        long.TryParse(dtidstring, out dtid);
                        Report dt = Reports.FirstOrDefault(t => t.Id == dtid);
                        // A report with Id 0 is treated as not found, and the default description
                        // stays.
                        if (dt != null && dt.Id > 0)
                        {
                            docTypeDescription = dt.Description;
                        }
                        else
                        {
                            WriteToCaseManagementLog($"GetCaseByMailFileName: Could not find Report Desc for Case {theCase.CaseNumber} from refnum: {caseReference} from File: {file}");
                        }
                    }
                }
                return theCase;
            }
            else
            {
                WriteToCaseManagementLog($"GetCaseByMailFileName: Could not find case from refnum part: {caseReference} from File: {file}");
                return null;
            }
        }

        /// <summary>
        /// Unlike the tax collector import, each page is saved to the repository as it is added.
        /// When no case is found, the method returns before archiving, so the file stays in the
        /// import folder.
        /// </summary>
        private string ProcessMailImportFile(string file, MailReturnCollection mailReturns)
        {
            string filename = Path.GetFileNameWithoutExtension(file);
            string fileExt = Path.GetExtension(file);

            byte[] fileBytes = null;
            if (fileExt.NullSafeTrimToLower() == ".pdf")
            {
                fileBytes = PDFConverter.GetTifFromPDF(File.ReadAllBytes(file));
            }
            else
            {
                fileBytes = File.ReadAllBytes(file);
            }

            if (fileBytes != null)
            {
                //Break Out Tiff Images for saving
                List<byte[]> images = fileBytes.ToSinglePages();

                //Documents
                string docTypeDesc;
                Case theCase = GetCaseByMailFileName(filename, mailReturns, out docTypeDesc);
                if (theCase == null)
                {
                    WriteToCaseManagementLog($"ProcessMailImportFile: case not found from file: {file}");
                    return $"ProcessMailImportFile: case not found from file: {file}\n";
                }

                Document theDocument = null;
                string msgAdjective = "Image added to Document:";
                if (theCase.Documents.Count > 0)
                {
                    // This picks the document with the highest Id whose description equals the
                    // report description, then ": ", then the configured suffix, ignoring case.
                    // For example, "Returned Mail: " plus the suffix.
                    theDocument = theCase.Documents.OrderBy(t => t.Id).LastOrDefault(t => t.Description.NullSafeTrimToLower() == (docTypeDesc + ": " + Setting.MailImportDeliveredMailSuffix).NullSafeTrimToLower());
                    // A match that has not been saved yet (Id 0) is ignored, so a new document is
                    // created instead.
                    if(theDocument!=null && theDocument.Id==0){ theDocument = null; }
                }

                if(theDocument==null){
                    theDocument = new Document();
                    theDocument.CreateDate = DateTime.Now;
                    theDocument.Description = docTypeDesc + ": " + Setting.MailImportDeliveredMailSuffix;
                    theDocument.DocumentTypeId = DocumentTypes.Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
                    // The sequence follows the count before the Add, as in the tax collector
                    // import.
                    theDocument.Sequence = theCase.Documents.Count + 1;
                    theCase.Documents.Add(theDocument);
                    msgAdjective = "Document Added:";
                }

                // For each page, the document is stamped, then added if it has no Id or modified
                // if it has one, committed, and its images saved under the case number.
                foreach (byte[] b in images)
                {
                    IImage image = theDocument.CreateNewImage();
                    image.SetImageBytes(b, GetSaveProps());
                    theDocument = _imageManagementService.StampDocumentImage(theCase, theDocument);

                    if (theDocument.Id == 0) {
                        _documentRepository.Add(theDocument);
                    } else {
                        _documentRepository.Modify(theDocument); 
                    }

                    _documentRepository.UnitofWork.Save();

                    _imageManagementService.SaveDocumentImages(theDocument, theCase.CaseNumber);
                    
                }

                // The header is always "Case Opened" here, because mail import never creates
                // cases.
                string headerMsg = "Case Opened";

                WriteToCaseManagementLog($"ProcessMailImportFile: {headerMsg}: {theCase.CaseNumber} {msgAdjective} {theDocument.Description}  from File: '{filename}{fileExt}");

                // Without a usable archive folder, the processed file is deleted rather than left
                // in place, so it is not imported again.
                if (!Setting.MailArchiveUNCPath.IsEmpty() && Directory.Exists(Setting.MailArchiveUNCPath))
                {
                    //Archive the file
                    string archiveFileName = Setting.MailArchiveUNCPath + filename + fileExt;
                    if (File.Exists(archiveFileName))
                    {
                        File.Delete(archiveFileName);
                    }
                    File.Move(file, archiveFileName);
                    WriteToCaseManagementLog($"ProcessMailImportFile: Archived file to: {archiveFileName}");
                }
                else
                {//Delete the file
                    File.Delete(file);
                }

                return $"{headerMsg}: {theCase.CaseNumber} {msgAdjective} {theDocument.Description}  from File: '{filename}{fileExt}'\n";
            }
            else
            {
                WriteToCaseManagementLog($"ProcessMailImportFile: 0 byte file found: {file}");
                return $"ProcessMailImportFile: 0 byte file found: {file}\n";
            }
        }

        

        #endregion

        /// <summary>
        /// Joins the ids returned by the repository with commas. For example, 3 and 8 give "3,8",
        /// and no ids give "".
        /// </summary>
        public string GetCaseIdsWithPartyType(string caseId, string[] caseIds, string partytype)
        {
            return string.Join<long>(",", _accountingRepository.GetCaseIdsWithPartyType(caseId, caseIds, partytype));
        }
    }
}
