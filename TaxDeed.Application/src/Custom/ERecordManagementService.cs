/*
 * Drives electronic recording of tax deed documents: a pending ERecord row is created for a
 * document, later submitted to an external recording provider, then polled until recorded images
 * come back. Init must run before any other call so each repository and the image service carry
 * the logged-in user id. Settings are read once and cached. Both submit and receive first copy
 * endpoint, agent, password and payment type from settings onto the ERecord, then let a matching
 * document type override them. Each outcome writes a status string to both the ERecord and the
 * document and saves each through its own unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;

namespace TaxDeed.Application.Custom
{
    public class ERecordManagementService : IERecordManagementService
    {

        private IERecordManagementRepository _eRecordManagementRepository;
        private IERecordRepository _erecordRepositry;
        private ISettingRepository _settingRepository;
        private IDocumentRepository _documentRepository;
        private IImageManagementService _imageManagementService;
        private ICaseRepository _caseRepository;
        private ILogInfoRepository _logInfoRepository;
        private IDocumentTypeRepository _documentTypeRepository;
        /// <summary>
        /// Set only by Init; no other member reads it.
        /// </summary>
        private long _loggedinUserId;
        /// <summary>
        /// Built on first access of Setting and reused for the life of this instance.
        /// </summary>
        private Setting.Retriever _retriever;
        private DocumentImageSaveProps _diProps;

        public ERecordManagementService(IERecordManagementRepository eRecordManagementRepository, IERecordRepository erecordRepositry,
                                        ISettingRepository settingRepository, IDocumentRepository documentRepository, IImageManagementService imageManagementService,
                                        ICaseRepository caseRepository, ILogInfoRepository logInfoRepository, IDocumentTypeRepository documentTypeRepository)
        {
            _eRecordManagementRepository = eRecordManagementRepository;
            _erecordRepositry = erecordRepositry;
            _settingRepository = settingRepository;
            _documentRepository = documentRepository;
            _imageManagementService = imageManagementService;
            _caseRepository = caseRepository;
            _logInfoRepository = logInfoRepository;
            _documentTypeRepository = documentTypeRepository;
        }

        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _eRecordManagementRepository.Init(loggedinUserId);
            _erecordRepositry.Init(loggedinUserId);
            _settingRepository.Init(loggedinUserId);
            _documentRepository.Init(loggedinUserId);
            _imageManagementService.Init(loggedinUserId, serviceEndPoint);
            _caseRepository.Init(loggedinUserId);
            _logInfoRepository.Init(loggedinUserId);
            _documentTypeRepository.Init(loggedinUserId);
        }

        #region Setting & SaveProps
        /// <summary>
        /// Loads every setting on first access and caches the reader, so setting changes made after
        /// that are not seen by this instance.
        /// </summary>
        public Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Setting.Retriever(_settingRepository.GetAll());
                }
                return _retriever;
            }
        }

        /// <summary>
        /// Image save options are built once from the cached preferences and shared by every image
        /// written in UpdateDocument.
        /// </summary>
        public DocumentImageSaveProps GetSaveProps()
        {
            if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(Setting.Prefs);
            }
            return _diProps;
        }

        #endregion

        /// <summary>
        /// Queues a document for e-recording without contacting the provider. It saves a new
        /// ERecord linked to the case and document, then copies the ERecord's id and initial status
        /// onto the document. The document is not saved through a repository here, so those changes
        /// are left for the caller to persist.
        /// </summary>
        public void SubmitTaxDeed(Case caseItem, Document doc, string directNames, string reverseNames, string docType, long documentTypeID)
        {
            var erecord = ERecord.CreateNew();
            erecord.CaseId = caseItem.Id;
            erecord.DirectNames = directNames;
            erecord.ReverseNames = reverseNames;
            erecord.DocType = docType;
            erecord.DocumentTypeID = documentTypeID;
            erecord.NumberOfPages = doc.NormalImages.Count();
            erecord.DocumentId = doc.Id;
            // A fresh GUID on each call gives each ERecord a distinct cross reference: the text
            // TAXDEED followed by a 36-character GUID string.
            erecord.CrossRefNum = "TAXDEED" + System.Guid.NewGuid().ToString();

            _erecordRepositry.Add(erecord);
            _erecordRepositry.UnitofWork.Save();

            // This copy comes after the save above, so the document receives the id of the stored
            // ERecord.
            doc.ERecordId = erecord.Id;
            doc.ERecordStatus = erecord.Status;
            doc.OnDocumentStateChange();

        }

        

        private IERecordProvider _eRecordProvider;
        /// <summary>
        /// Picks the provider from the ERecordProvider setting, compared through CompareValue
        /// against standarderecord, oncore or acclaim. Any other value falls through to the
        /// _eRecordProvider field.
        /// </summary>
        private IERecordProvider ERecordProvider
        {
            get
            {
                if (_eRecordProvider == null)
                {
                    switch (Setting.GetERecordProvider().CompareValue())
                    {
                        case "standarderecord":
                            return new Infrastructure.Repositories.ERecording.ERecordProviders.StandardERecord();
                        case "oncore":
                            return new Infrastructure.Repositories.ERecording.ERecordProviders.OnCoreERecord();
                        case "acclaim":
                            return new Infrastructure.Repositories.ERecording.ERecordProviders.AcclaimERecord();
                    }
                }
                return _eRecordProvider;
            }
        }

        public List<ERecord> GetDocumentsToSubmit()
        {
            return _eRecordManagementRepository.GetDocumentsToSubmit();
        }

        public List<ERecord> GetDocumentsToReceive()
        {
            return _eRecordManagementRepository.GetDocumentsToReceive();
        }

        public Document GetDocumentById(long Id)
        {
            return _documentRepository.ById(Id);
        }

        public Case GetSimpleCaseById(long Id)
        {
            return _caseRepository.ById(Id);
        }

        /// <summary>
        /// NoLogging drops every message. ImportantLogging keeps only messages marked important or
        /// error. For example, the not-ready poll message (important false, error false) is dropped
        /// when ImportantLogging is on, while the RECORDED message (important true) is kept.
        /// </summary>
        private void WriteToTaxDeedLog(string message, bool important, bool error = false)
        {
            if (Setting.NoLogging)
            {
                return;
            }
            if (!error && !important && Setting.ImportantLogging)
            {
                return;
            }
            var log = LogInfo.CreateNew(message, "ERecord");
            _logInfoRepository.Add(log);
            _logInfoRepository.UnitofWork.Save();
        }

        /// <summary>
        /// Resolves the document type in priority order: the ERecord's DocumentTypeID, then the
        /// ERecord's DocType matched to a type Code through NullSafeTrimToLower, then the
        /// document's DocumentTypeId, and, only when that id is unset, the document's Description
        /// matched to a type Description. Either argument may be null. The result is null when
        /// nothing matches.
        /// </summary>
        private DocumentType GetDocType(Document doc, ERecord erecord)
        {
            DocumentType docType = null; var docTypes = _documentTypeRepository.GetAll();

            //Check erecord's DocumentType first
            if (erecord != null)
            {
                // GetValueOrDefault treats a null id as 0, so a missing id skips this step. An id
                // that finds no type falls through to the DocType check.
                if (erecord.DocumentTypeID.GetValueOrDefault() > 0)
                {
                    docType = docTypes.FirstOrDefault(t => t.Id == erecord.DocumentTypeID.GetValueOrDefault());
                    if (docType != null)
                    {
                        if (docType.Id == erecord.DocumentTypeID.GetValueOrDefault())
                        {
                            return docType;
                        }
                    }
                }
            }

            //Check erecord's DocType
            if (erecord != null && !(erecord.DocType.IsEmpty()))
            {
                docType = docTypes.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == erecord.DocType.NullSafeTrimToLower());
                if (docType != null && docType.Code.NullSafeTrimToLower() == erecord.DocType.NullSafeTrimToLower())
                {
                    return docType;
                }
            }

            //Check doc's DocumentType, then its description
            if (doc != null)
            {
                // A positive DocumentTypeId that finds no type returns null without trying the
                // description.
                if (doc.DocumentTypeId.GetValueOrDefault() > 0)
                {
                    docType = docTypes.FirstOrDefault(t => t.Id == doc.DocumentTypeId.GetValueOrDefault());
                }
                else if (doc != null && !(doc.Description.IsEmpty()))
                {
                    docType = docTypes.FirstOrDefault(t => t.Description.NullSafeTrimToLower() == doc.Description.NullSafeTrimToLower());
                }
            }

            return docType;
        }

        /// <summary>
        /// Submits a queued ERecord. Settings are applied first, each document image is requested
        /// from the image service, and the case's no-send flag is copied from settings before the
        /// provider call. On success, the provider's transaction id is stored as both CrossRefID
        /// and TransactionId, together with the submitted package. On failure, the errors are
        /// stored and logged as an error. In both cases the ERecord is saved before the document.
        /// </summary>
        public void SubmitDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            SetERecordSettings(erecord, doc);
            // GetImage is called once per image before submission, and its return value is not
            // used.
            foreach (var dImg in doc.DocumentImages)
            {
                _imageManagementService.GetImage(dImg);
            }

            caseInfo.ERecordNoSendCaseNumAndParcel = Setting.ERecordNoSendCaseNumAndParcel;

            var result = ERecordProvider.SubmitDocument(erecord, doc, caseInfo);
            if (result.Success)
            {
                erecord.Status = "SUBMITTED";
                erecord.CrossRefID = result.TransactionID;
                erecord.TransactionId = result.TransactionID;
                erecord.PackageSubmittedS = result.PackageSubmittedXML;
                _erecordRepositry.Modify(erecord);
                _erecordRepositry.UnitofWork.Save();

                doc.ERecordStatus = "SUBMITTED";
                doc.OnDocumentStateChange();
                _documentRepository.Modify(doc);
                _documentRepository.UnitofWork.Save();
            }
            else
            {
                erecord.Status = "ERROR";
                erecord.Errors = result.Errors;
                _erecordRepositry.Modify(erecord);
                _erecordRepositry.UnitofWork.Save();

                doc.ERecordStatus = "ERROR";
                doc.OnDocumentStateChange();
                _documentRepository.Modify(doc);
                _documentRepository.UnitofWork.Save();

                WriteToTaxDeedLog("ERecord Service - CheckToReceiveDocument: erecordId=" + erecord.Id + "  ERROR=" + erecord.Errors, true, true);
            }
        }
        /// <summary>
        /// Settings supply the defaults. A resolved document type with a positive Id overrides
        /// agent, password and payment type only where its own value is non-empty.
        /// ConsiderationType is always taken from the type, even when the type's value is empty.
        /// </summary>
        private void SetERecordSettings(ERecord erecord, Document doc)
        {
            erecord.EndPoint = Setting.GetERecordURL();
            erecord.Agent = Setting.GetERecordAgent();
            erecord.Password = Setting.GetERecordAgentPassword();
            erecord.PaymentType = Setting.GetERecordPaymentType();

            var documentType = GetDocType(doc, erecord);
            if (documentType != null && documentType.Id > 0)
            {
                if (!documentType.ErecordAgent.IsEmpty())
                {
                    erecord.Agent = documentType.ErecordAgent.NullSafeTrim();
                }
                if (!documentType.ErecordAgentPassword.IsEmpty())
                {
                    erecord.Password = documentType.ErecordAgentPassword.NullSafeTrim();
                }
                if (!documentType.ErecordPaymentType.IsEmpty())
                {
                    erecord.PaymentType = documentType.ErecordPaymentType.NullSafeTrim();
                }
                erecord.ConsiderationType = documentType.ErecordConsideration.NullSafeTrim();
            }
        }

        /// <summary>
        /// Polls the provider for a submitted ERecord, with three outcomes. Success adds the
        /// returned images through UpdateDocument, then marks the ERecord RECORDED with record
        /// date, book, page and clerk number. NotReady leaves the status unchanged and only stores
        /// a transaction id not yet held. Any other failure marks both the ERecord and the document
        /// ERROR.
        /// </summary>
        public void CheckToReceiveDocument(ERecord erecord, Document doc, Case caseInfo)
        {
            SetERecordSettings(erecord, doc);
            var result = ERecordProvider.ReceiveDocument(erecord);
            if (result.Success)
            {
                // UpdateDocument runs before the ERecord fields are set. It sets the RECORDED
                // status on the document side itself.
                UpdateDocument(erecord, result, doc, caseInfo);
                erecord.Status = "RECORDED";
                // An id already held, such as the one stored at submission, is kept. The
                // provider's id is used only when none is stored.
                if (erecord.TransactionId.GetValueOrDefault() == 0 && result.TransactionID > 0)
                {
                    erecord.TransactionId = result.TransactionID;
                }
                erecord.RecordDate = result.RecordDate;
                erecord.BookType = result.BookType;
                erecord.BookNumber = result.Book;
                erecord.PageNumber = result.Page;
                erecord.ClerkNumber = result.CFN;
                erecord.PackageReturnedS = result.PackageReceivedXML;
                _erecordRepositry.Modify(erecord);
                _erecordRepositry.UnitofWork.Save();

                WriteToTaxDeedLog("ERecord Service - CheckToReceiveDocument: erecordId=" + erecord.Id + "  Document Status=" + erecord.Status, true, false);
            }
            else
            {
                if (result.NotReady)
                {
                    WriteToTaxDeedLog("ERecord Service - CheckToReceiveDocument: erecordId=" + erecord.Id + "  Document Status=" + erecord.Status, false, false);
                    // In this branch the ERecord is saved only when a new transaction id is
                    // written. The document is not touched.
                    if (erecord.TransactionId == 0 && result.TransactionID > 0)
                    {
                        erecord.TransactionId = result.TransactionID;
                        _erecordRepositry.Modify(erecord);
                        _erecordRepositry.UnitofWork.Save();
                    }
                }
                else
                {
                    if (erecord.TransactionId.GetValueOrDefault() == 0 && result.TransactionID > 0)
                    {
                        erecord.TransactionId = result.TransactionID;
                    }
                    erecord.Status = "ERROR";
                    erecord.Errors = result.Errors;
                    erecord.PackageReturnedS = result.PackageReceivedXML;
                    _erecordRepositry.Modify(erecord);
                    _erecordRepositry.UnitofWork.Save();

                    doc.ERecordStatus = "ERROR";
                    doc.OnDocumentStateChange();
                    _documentRepository.Modify(doc);
                    _documentRepository.UnitofWork.Save();

                    WriteToTaxDeedLog("ERecord Service - CheckToReceiveDocument: erecordId=" + erecord.Id + "  Document Status=" + erecord.Status, true, false);
                }

            }
        }

        /// <summary>
        /// The image replace rule setting decides how recorded images are attached. Rule 2 puts
        /// them on a new document in the case, rule 0 replaces the existing images of the document,
        /// and any other value appends them after the existing ones.
        /// </summary>
        private void UpdateDocument(ERecord erecord, ERecordReceiveReturn result, Document doc, Case caseInfo)
        {
            var rule = Setting.GetERecordImageReplaceRule();
            if (rule == 2)
            {
                var newDoc = new Document();
                newDoc.Description = doc.Description;
                newDoc.DocumentTypeId = doc.DocumentTypeId;
                // The sequence is computed before the new document joins the list, so a case
                // holding 3 documents gives the new one sequence 4.
                newDoc.Sequence = caseInfo.Documents.Count + 1;
                newDoc.CaseId = caseInfo.Id;

                caseInfo.Documents.Add(newDoc);

                var normalDoc = ((IImages)newDoc);
                // Images are created in ascending ImageSequence order so pages keep the order the
                // provider returned.
                foreach (var img in result.Images.OrderBy(t => t.ImageSequence))
                {
                    var image = normalDoc.CreateNewImage();
                    image.SetImageBytes(img.ImageBytes, GetSaveProps());
                }
                newDoc.ERecordId = doc.ERecordId;
                newDoc.ERecordStatus = "RECORDED";
                newDoc.OnDocumentStateChange();
                // The new document is saved before its images are stamped and written to image
                // storage.
                _documentRepository.Add(newDoc);
                _documentRepository.UnitofWork.Save();
                newDoc = _imageManagementService.StampDocumentImage(caseInfo, newDoc);
                _imageManagementService.SaveDocumentImages(newDoc, caseInfo.FileSafeCaseNumber);

                // The original document is detached from the ERecord by zeroing its ERecordId and
                // clearing its status, which leaves the new document as the recorded one.
                doc.ERecordId = 0;
                doc.ERecordStatus = "";
                doc.OnDocumentStateChange();
                _documentRepository.Modify(doc);
                _documentRepository.UnitofWork.Save();
            }
            else
            {
                var normalDoc = ((IImages)doc);
                // Counted before the recorded images are appended. With 2 old and 3 recorded
                // images the list holds 5, and rule 0 later removes the first 2.
                int existingImgCnt = normalDoc.Images.Count();
                foreach (var img in result.Images.OrderBy(t => t.ImageSequence))
                {
                    var image = normalDoc.CreateNewImage();
                    image.SetImageBytes(img.ImageBytes, GetSaveProps());
                }
                
                doc.ERecordStatus = "RECORDED";
                doc.OnDocumentStateChange();
                _documentRepository.Modify(doc);
                _documentRepository.UnitofWork.Save();
                // Stamping and saving run on the combined image list, old and recorded images
                // together.
                doc = _imageManagementService.StampDocumentImage(caseInfo, doc);
                _imageManagementService.SaveDocumentImages(doc, caseInfo.FileSafeCaseNumber);

                if (rule == 0)
                {
                    var counter = 0;
                    // Removes the first image existingImgCnt times, which drops the old images and
                    // leaves the recorded ones. No image is removed when existingImgCnt is 0.
                    while (counter < existingImgCnt)
                    {
                        counter++;
                        normalDoc.RemoveImage(normalDoc.Images.ElementAt(0));
                    }
                    // After the removal the document is saved again, and the stamp and image save
                    // run a second time on the reduced list of recorded pages.
                    _documentRepository.Modify(doc);
                    _documentRepository.UnitofWork.Save();

                    doc = _imageManagementService.StampDocumentImage(caseInfo, doc);
                    _imageManagementService.SaveDocumentImages(doc, caseInfo.FileSafeCaseNumber);
                }
            }
        }
    }
}
