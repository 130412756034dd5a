/*
 * Runs the redaction workflow for documents one at a time. A send pass takes a pending document,
 * bundles its page images into a multi-page TIFF and submits it to the configured redaction
 * provider. A receive pass checks one submitted document and either stores the returned
 * annotations or resets it for resending. The document and its Redact record move together through
 * the statuses waiting-for-redaction, waiting-to-be-checked and ready, and each change is saved at
 * once. Static fields keep the last processed redact ids and the per-document failure counts
 * across instances, and Init must be called before either pass.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxDeed.Application.CRUD;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Entities.Custom;
using TaxDeed.Domain.Entities.Custom.Redaction;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;
using TaxDeed.Infrastructure.Repositories.Redaction.RedactionProviders;

namespace TaxDeed.Application.Custom
{
    public class RedactionManagementService : IRedactionManagementService
    {
        long _loggedinUserId;
        Retriever _retriever;
        /// <summary>
        /// Failure counts per document id, shared by every instance. The first failure stores 0 and
        /// each later one adds 1. An entry is removed only when the retry limit is crossed.
        /// </summary>
        private static ConcurrentDictionary<long, int> _failedDocuments = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// Redact id of the last document handled by the receive pass. It is passed into the next
        /// receive query and reset to 0 when no document comes back.
        /// </summary>
        private static long _checkSkipRedactId = 0;
        /// <summary>
        /// The same kind of cursor as the receive one above, but used by the send pass and its
        /// query.
        /// </summary>
        private static long _submitSkipRedactId = 0;
        private ISettingRepository _settingRepository;
        private ILogInfoRepository _logInfoRepository;
        private IRedactionManagementRepository _redactionManagementRepository;
        private IRedactRepository _redactRepository;
        private IImageManagementService _imageManagementService;
        private IDocumentService _documentService;
        private IDocumentTypeRepository _documentTypeRepository;
        private IRedactionProvider _redactionProvider;
        private RedactionProviderSetting _redactionProviderSettings;

        /// <summary>
        /// Chosen once from the RedactionProvider setting and then cached. For any value other than
        /// the two listed cases, the field stays null and the switch runs again on the next access.
        /// </summary>
        IRedactionProvider RedactionProvider
        {
            get
            {
                if (_redactionProvider == null)
                {
                    switch (Setting.RedactionProvider.CompareValue())
                    {
                        case "csi":
                            _redactionProvider = new CSIRedaction();
                            break;
                        case "fake":
                            _redactionProvider = new FakeRedaction();
                            break;
                    }
                }
                return _redactionProvider;
            }
        }

        public RedactionManagementService(ISettingRepository settingRepository, ILogInfoRepository logInfoRepository, IRedactionManagementRepository redactionManagementRepository, IRedactRepository redactRepository,
                                            IImageManagementService imageManagementService ,IDocumentService documentService, IDocumentTypeRepository documentTypeRepository)
        {
            _settingRepository = settingRepository;
            _logInfoRepository = logInfoRepository;
            _redactionManagementRepository = redactionManagementRepository;
            _redactRepository = redactRepository;
            _imageManagementService = imageManagementService;
            _documentService = documentService;
            _documentTypeRepository = documentTypeRepository;
        }

        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _imageManagementService.Init(loggedinUserId, serviceEndPoint);
            _settingRepository.Init(loggedinUserId);                    
            _logInfoRepository.Init(loggedinUserId);
            _redactionManagementRepository.Init(loggedinUserId);
            _redactRepository.Init(loggedinUserId);
            _documentService.Init(loggedinUserId);
            _documentTypeRepository.Init(loggedinUserId);
        }

        /// <summary>
        /// Built once from the cached settings and reused by every provider request this instance
        /// makes.
        /// </summary>
        public RedactionProviderSetting RedactionProviderSettings
        {
            get
            {
                if (_redactionProviderSettings == null)
                {
                    _redactionProviderSettings = new RedactionProviderSetting()
                    {
                        Endpoint = Setting.RedactionProviderEndpoint,
                        SubscriberId = Setting.RedactionProviderSubscriberId,
                        UserId = Setting.RedactionProviderUserId,
                        Password = Setting.RedactionProviderPassword,
                        MetadataUserId = Setting.RedactionProviderMetadataUserId,
                        Location = Setting.RedactionProviderLocation,
                        UseValidation = Setting.RedactionProviderUseValidation,
                        StartDate = Setting.RedactionProviderStartDate,
                        SendDelay = Setting.RedactionProviderSendDelay
                    };
                }
                return _redactionProviderSettings;  
            }
        }


        /// <summary>
        /// Any exception from the send pass is logged as an error instead of propagating. Since
        /// ProcessDocument only ever returns true, this method returns true on every path that
        /// completes.
        /// </summary>
        public bool DoSendWork()
        {
            bool success = true;
            try
            {
                success = ProcessDocumentToSend();
            }
            catch (Exception ex)
            {
                WriteToTaxDeedLog(ex.ToString(), true, true);
            }
            return success;
        }

        /// <summary>
        /// Receive counterpart of DoSendWork, with the same exception handling and the same return
        /// value.
        /// </summary>
        public bool DoReceiveWork()
        {
            bool success = true;
            try
            {
                success = ProcessDocumentToReceive();
            }
            catch (Exception ex)
            {
                WriteToTaxDeedLog(ex.ToString(), true, true);
            }
            return success;
        }

        /// <summary>
        /// Loads all settings once, on first use. The provider choice, the logging flags and the
        /// provider settings all read from this cached copy.
        /// </summary>
        public Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Retriever(_settingRepository.GetAll());
                }
                return _retriever;
            }
        }


        /// <summary>
        /// NoLogging suppresses everything. When ImportantLogging is set, only messages flagged as
        /// important or as errors are written. Each entry is saved immediately with the computer
        /// name in its source, and a document adds its id, e.g. " Document Id: 42".
        /// </summary>
        void WriteToTaxDeedLog(string message, bool important, bool error = false, Document doc = null)
        {
            if(Setting.NoLogging)
            {
                return;
            }

            if(!error && !important && Setting.ImportantLogging)
            {
                return;
            }

            if (doc != null)
            {
                message += String.Format(" Document Id: {0}", doc.Id);
            }

            LogInfo logInfo = LogInfo.CreateNew(message, String.Format("Redaction Service: {0}", OSVersionInfo.ComputerName()));
            _logInfoRepository.Add(logInfo);
            _logInfoRepository.UnitofWork.Save();
        }

        bool ProcessDocumentToSend()
        {
            return ProcessDocument(_redactionManagementRepository.GetDocumentToSendToRedact(RedactionProviderSettings.StartDate, _logInfoRepository.GetCurrentDateTime(), _submitSkipRedactId, RedactionProviderSettings.SendDelay), true);
        }

        bool ProcessDocumentToReceive()
        {

            return ProcessDocument(_redactionManagementRepository.GetDocumentToReceiveFromRedact(RedactionProviderSettings.StartDate, _logInfoRepository.GetCurrentDateTime(), _checkSkipRedactId), false);
        }


        bool ProcessDocument(Document doc, bool send)
        {
            // Null when the query returned no document. A document whose RedactStatus is missing
            // counts as 0.
            int? status = doc == null ? null : (int?)doc.RedactStatus.GetValueOrDefault();
            if (doc != null && doc.Id > 0)
            {
                Redact redact = null;
                try
                {
                    // A document whose status does not match the current pass is left unchanged,
                    // but it still moves that pass's cursor below.
                    if (status == Document.NORMALWILLNEEDREDACTION && send)  // Submit
                    {
                        redact = Submit(doc);
                    }
                    else if (status == Document.WAITINGTOBECHECKEDIFREDACTED && !send) // Check status
                    {
                        redact = CheckSubmitted(doc);
                    }

                    // Stores this document's redact id, or 0 if it has none, so the next query of
                    // the same pass receives it.
                    if (send)
                    {
                        _submitSkipRedactId = doc.RedactId == null ? 0 : (long)doc.RedactId;
                    }
                    else
                    {
                        _checkSkipRedactId = doc.RedactId == null ? 0 : (long)doc.RedactId;
                    }

                }
                catch (Exception ex)
                {
                    if (redact != null)
                    {
                        redact.LastImageCheck = _logInfoRepository.GetCurrentDateTime();
                        redact.ErrorInformation = ex.Message;
                        _redactRepository.Modify(redact);
                        _redactRepository.UnitofWork.Save();
                    }

                    // once a predefined number of retries reset and hope something works next time
                    _failedDocuments.AddOrUpdate(doc.Id, 0, (x, y) => { return ++y; });

                    int docFailCount = 0;
                    if (_failedDocuments.TryGetValue(doc.Id, out docFailCount) && docFailCount > 4)
                    {
                        WriteToTaxDeedLog("Document went over the retry limit sending it to Redact Status 3", true, true, doc);
                        _failedDocuments.TryRemove(doc.Id, out docFailCount);

                        doc.RedactStatus = 3;
                        _documentService.ModifyAndUpdateDBCopy(doc);
                    }

                    WriteToTaxDeedLog(ex.ToString(), true, true, doc);
                }

            }
            else
            {
                // With nothing to process, the cursor of this pass returns to 0, so the next query
                // runs without a skip id.
                if (send)
                {
                    _submitSkipRedactId = 0;
                }
                else
                {
                    _checkSkipRedactId = 0;
                }

                WriteToTaxDeedLog($"{(send ? "Send" : "Receive")} checked but nothing to do.", false);
            }

            return true;
        }

        /// <summary>
        /// Saved at once so that the record's generated Id can be linked to the document before
        /// submission.
        /// </summary>
        Redact CreateRedactRecord(string imagePath)
        {
            Redact redact = new Redact()
            {
                SourceImagePath = imagePath
            };
            _redactRepository.Add(redact);
            _redactRepository.UnitofWork.Save();

            return redact;
        }

        string GetFilenameForDocument(Document doc)
        {
            return $"{doc.Id}.tif";
        }

        /// <summary>
        /// Uses a fixed folder and names the file after the document id, e.g. document 42 goes to
        /// C:\Redaction\out\42.tif. A file left from an earlier attempt is deleted first.
        /// </summary>
        string GetRedactionImageSavePathForDocument(Document doc)
        {
            string saveFolder = @"C:\Redaction\out";

            if (!Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }

            string savePath = Path.Combine(saveFolder, GetFilenameForDocument(doc));

            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }

            return savePath;
        }

        /// <summary>
        /// An empty image list, or any image that cannot be fetched, throws before a Redact record
        /// exists. ProcessDocument then catches the exception and counts it as a failure for the
        /// document.
        /// </summary>
        void RetrieveDocumentImagesAndSaveToFileToSend(Document doc, string imagePath)
        {
            WriteToTaxDeedLog("Converting single pages to multi-page", false, false, doc);
            List<byte[]> buffers = doc.NormalImages.Select(x => _imageManagementService.GetImage(x)).ToList();
            if (buffers.Count == 0 || buffers.Any(x => x == null))
            {
                throw new InvalidOperationException($"Converting Single Pages to Multipage, {(buffers.Count == 0 ? "no images to send" : "one of the the images does not exist")}");
            }
            WriteToTaxDeedLog("Converting single pages to multi-page before", false, false, doc);
            Tiff.FromSinglePagesToMultiPage(buffers, imagePath);
            WriteToTaxDeedLog("Converting single pages to multi-page after", false, false, doc);
        }

        Redact Submit(Document doc)
        {
            Redact redact = null;

            WriteToTaxDeedLog($"Submit started", false, false, doc);
            string imagePath =  GetRedactionImageSavePathForDocument(doc);
            RetrieveDocumentImagesAndSaveToFileToSend(doc, imagePath);

            redact = CreateRedactRecord(imagePath);

            // Set some return to taxdeed values right away
            doc.RedactId = redact.Id;
            doc.RedactStatus = redact.RedactionStatus = Document.NORMALWILLNEEDREDACTION;
            WriteToTaxDeedLog($"Redact record created - Id: {redact.Id}", false, false, doc);

            WriteToTaxDeedLog("Submitting to redaction service", false, false, doc);
            // A missing DocumentTypeId is looked up as 0.
            DocumentType docType = _documentTypeRepository.ById(doc.DocumentTypeId.GetValueOrDefault());
            string fileName = GetFilenameForDocument(doc);
            
            SubmitRequest request = new SubmitRequest()
            {
                ProviderSettings = RedactionProviderSettings,
                DocumentShare = redact.SourceImagePath,
                DocumentPath = fileName,
                DocumentCode = docType.Code,
                DocumentCodeAndDescription = $"{docType.Code}-{docType.Description}",
                DocumentDescription = docType.Description,
                CaseID = doc.CaseId.ToString(),
                CaseNumber = doc.Case.CaseNumber,
                DocumentDate = doc.DocumentDate,
            };

            SubmitResponse response = RedactionProvider.Submit(request);
            // Whether the provider reports an error or success, the document and record are saved
            // and the temporary TIFF is removed. A null response throws instead, leaving the file
            // in place for the next Submit of this document to delete.
            if (response != null)
            {
                if (response.HasError)
                {
                    redact.ErrorCode = 1;
                    // set status to reset, so it'll be sent to redact again
                    redact.RedactionStatus = doc.RedactStatus = Document.NORMALWILLNEEDREDACTION;   // 0
                    redact.ErrorInformation = response.ErrorDescription;
                    WriteToTaxDeedLog($"Filename: {fileName} Error: {response.ErrorDescription}", true, true, doc);
                }
                else
                {
                    redact.RedactKey = doc.RedactKey = response.RedactKey;
                    redact.RedactionStatus = doc.RedactStatus = Document.WAITINGTOBECHECKEDIFREDACTED;    // 1
                }

                _documentService.ModifyAndUpdateDBCopy(doc);
                _redactRepository.Modify(redact);
                _redactRepository.UnitofWork.Save();

                DeleteMultiPageTempImageFile(imagePath);
            }
            else
            {
                throw new Exception("Null SubmitResponse returned from redaction provider.");
            }

            return redact;
        }

        

        /// <summary>
        /// Returns null without changes unless the provider reports work and the document has not
        /// yet reached ready-to-be-sent. In that case, no work to do marks both records ready with
        /// no redactions, and an available redacted image is handed to SaveRedactedImage.
        /// </summary>
        Redact CheckSubmitted(Document doc)
        {
            Redact redact = null;
            WriteToTaxDeedLog("Checking submitted document", false, false, doc);
            WriteToTaxDeedLog("Checking document status", false, false, doc);

            StatusResponse status = GetStatusFromRedactionProvider(doc.Id, doc.RedactKey);
            if (status != null && status.HasRedactionWorkToDo)
            {
                if (doc.RedactStatus.GetValueOrDefault() < Document.READYTOBESENT) // only process if doc.RedactStatus is less then 2
                {
                    redact = _redactRepository.ById(doc.RedactId.GetValueOrDefault());

                    // Nothing to redact, so the completed status is saved here.
                    if (status.ProcessCompleteNoWorkToDo)
                    {
                        redact.RedactionStatus = doc.RedactStatus = Document.READYTOBESENT;
                        redact.HasRedactions = false;
                        _documentService.ModifyAndUpdateDBCopy(doc);
                        _redactRepository.Modify(redact);
                        _redactRepository.UnitofWork.Save();
                    }
                    else if (status.NeedToSaveRedactedImage)
                    {
                        SaveRedactedImage(doc, redact);
                    }
                }
            }
            return redact;
        }

        /// <summary>
        /// A provider error is stored on the record, and the method returns before any finale call.
        /// The document status is left unchanged, so a later receive pass checks it again.
        /// </summary>
        private void SaveRedactedImage(Document doc, Redact redact)
        {
            RedactedImageRequest request = new RedactedImageRequest()
            {
                ProviderSettings = RedactionProviderSettings,
                RedactKey = doc.RedactKey,
                DocID = doc.Id
            };

            RedactedImageResponse response = RedactionProvider.GetRedactedImage(request);
            if (response != null)
            {
                if(!string.IsNullOrWhiteSpace(response.ErrorInfo))
                {
                    UpdateRedactRecordAsErrorAndSave(redact, response.ErrorInfo);
                    return;
                }

                redact.HasRedactions = response.HasRedactions;

                FinaleStatus finaleStatus = FinaleStatus.Success;
                string finaleMessage = string.Empty;

                if (response.HasRedactions && response.RedactionData != null)
                {
                    // The redacted image file comes in as an mutli-page tiff
                    // however we only want the currently expected single page images
                    // so the we will convert the multi-page file into single pages
                    // for each page in the multi-page tif

                    // For each of the expected document images
                    // an AnnotationStamps object will be returned
                    // for each image if no redactions are expect for the image
                    // then the image will not have an AnnotationStamps object

                    List<byte[]> redactedImages = GetPagesFromRedactedImageFilePath(response.Filename);
                    List<IImage> expectedImages = doc.NormalImages.ToList();

                    if (redactedImages == null || expectedImages.Count != redactedImages.Count)
                    {
                        // The image files have changed since the images were sent
                        // we have no way to map the redacted image pages to the exsiting images
                        finaleStatus = FinaleStatus.RedactionFailedIntegrity;
                        finaleMessage = "Source image has changed or no longer exists";
                    }
                    else
                    {
                        SaveRedactionDataForDocument(doc, response, redactedImages);
                    }
                }
                else
                {
                    // With no redactions, every DocumentImage, not only the normal images, is
                    // marked redacted and ready.
                    FlagDocumentImagesAsRedacted(doc);
                }

                // Captured before the update, because a failed integrity check clears
                // doc.RedactKey, while the finale call below still needs the key.
                string redactKey = doc.RedactKey;
                UpdateAndSaveCompletedRedactionItems(doc, redact, finaleStatus);
                DeleteMultiPageTempImageFile(response.Filename);

                // Reports the final outcome to the provider. An integrity failure sends its status
                // with a message, and a success sends an empty message.
                long execTime = RedactionProvider.FinaleImage(new FinaleImageRequest()
                {
                    ProviderSettings = RedactionProviderSettings,
                    Message = finaleMessage,
                    RedactKey = redactKey,
                    Status = finaleStatus
                });

                WriteToTaxDeedLog($"Finale image to service time: {execTime}ms", false, false, doc);
            }
        }

        void UpdateRedactRecordAsErrorAndSave(Redact redact, string errorInfo)
        {
            redact.ErrorInformation = errorInfo;
            _redactRepository.Modify(redact);
            _redactRepository.UnitofWork.Save();
        }


        /// <summary>
        /// Returns null when the file is missing. SaveRedactedImage then treats it as an integrity
        /// failure.
        /// </summary>
        List<byte[]> GetPagesFromRedactedImageFilePath(string redactedImageFilePath)
        {
            List<byte[]> redactedImages = null;
            if (File.Exists(redactedImageFilePath))
            {
                redactedImages = Tiff.GetSinglePagesBytes(redactedImageFilePath);
            }
            return redactedImages;
        }

        /// <summary>
        /// Success marks both the document and the record as reviewed and ready. Any other outcome
        /// resets them to waiting-for-redaction with their keys cleared, so the next send pass
        /// submits the document again.
        /// </summary>
        void UpdateAndSaveCompletedRedactionItems(Document doc, Redact redact, FinaleStatus finaleStatus)
        {
            if (finaleStatus == FinaleStatus.Success)
            {
                doc.RedactStatus = redact.RedactionStatus = Document.READYTOBESENTREDACTIONREVIEWED;
            }
            else
            {
                FlagDocumentAndRedactItemsForResend(doc, redact);
            }

            _documentService.ModifyAndUpdateDBCopy(doc);
            _redactRepository.Modify(redact);
            _redactRepository.UnitofWork.Save();
        }
        /// <summary>
        /// Ignores blank paths and files that no longer exist.
        /// </summary>
        void DeleteMultiPageTempImageFile(string imageFilePath)
        {
            if (!string.IsNullOrWhiteSpace(imageFilePath) && File.Exists(imageFilePath))
            {
                File.Delete(imageFilePath);
            }
        }

        void FlagDocumentImagesAsRedacted(Document doc)
        {
            foreach(DocumentImage documentImage in doc.DocumentImages.ToList())
            {
                documentImage.Redacted = true;
                documentImage.RedactStatus = Document.READYTOBESENTREDACTIONREVIEWED; // 2
            }
        }

        /// <summary>
        /// With both keys cleared, the next Submit starts a new provider request instead of reusing
        /// the old key.
        /// </summary>
        void FlagDocumentAndRedactItemsForResend(Document doc, Redact redact)
        {
            doc.RedactStatus = redact.RedactionStatus = Document.NORMALWILLNEEDREDACTION;   // 0
            redact.RedactKey = null; 
            doc.RedactKey = null;
        }

        /// <summary>
        /// Image sequences are 1-based: sequence 1 reads RedactionData[1] and page
        /// redactedImages[0]. Images with sequence 0 or none are skipped, and so are images without
        /// annotation data. Annotations are stored as XML, and the matching redacted page goes to
        /// AddOriginalImageIfNecassry. The document and its images are then saved under the case's
        /// file-safe number.
        /// </summary>
        void SaveRedactionDataForDocument(Document doc, RedactedImageResponse redactedImageResponse, List<byte[]> redactedImages)
        {
            DocumentImageSaveProps props = new DocumentImageSaveProps(_settingRepository.GetAll());

            foreach (DocumentImage documentImage in doc.NormalImages.ToList())
            {
                _imageManagementService.GetImage(documentImage);
                int imageSequence = documentImage.ImageSequence.GetValueOrDefault();

                if (imageSequence > 0)
                {
                    AnnotationStamps annotationData = redactedImageResponse.RedactionData[imageSequence];
                    if (annotationData != null)
                    {
                        documentImage.Annotations = annotationData.ToXML();
                        documentImage.Redacted = true;
                        documentImage.RedactStatus = Document.READYTOBESENTREDACTIONREVIEWED; // 2
                        doc.AddOriginalImageIfNecassry(redactedImages[imageSequence - 1], documentImage, props);
                    }
                }
            }
            _documentService.ModifyAndUpdateDBCopy(doc);
            _imageManagementService.SaveDocumentImages(doc, doc.Case.FileSafeCaseNumber);
        }


        /// <summary>
        /// Builds a status request from the cached provider settings, with the document id sent as
        /// text.
        /// </summary>
        StatusResponse GetStatusFromRedactionProvider(long documentId, string redactKey)
        {
            StatusRequest request = new StatusRequest
            {
                ProviderSettings = RedactionProviderSettings,
                RedactKey = redactKey,
                DocId = documentId.ToString()
            };

            return RedactionProvider.GetStatus(request);
        }
    }
}
