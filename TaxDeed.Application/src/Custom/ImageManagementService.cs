/*
 * Stamps, unstamps, loads, saves and converts the page images of tax-deed case documents. Init
 * must run first: it stores the user id and the image service endpoint and passes the user id to
 * every repository. An empty endpoint sends file reads and writes to the repository; a non-empty
 * one sends them to a lazily created proxy. Stamping looks up an endorsement in lazily loaded
 * lists, fills in its text variables and hands the image to a stamper chosen once from
 * configuration. Settings, lookups, endorsements, users and the stamper sit in static fields, so
 * every instance in the process shares them until ClearCache resets them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using TaxDeed.Application.ImageServiceProxy;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.TimeDelay;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Annotate;

namespace TaxDeed.Application.Custom
{
    public class ImageManagementService : IImageManagementService
    {
        /// <summary>
        /// Repositories and services come from the constructor and get their user id in Init.
        /// </summary>
        IImageManagementRepository _imageManagementRepository;
        ISettingRepository _settingRepository;
        IDocumentImageRepository _documentImageRepository;
        IPermissionService _permissionService;
        ILookupListRepository _lookupListRepository;
        IEndorsementRepository _endorsementRepository;
        IUserRepository _userRepository;
        IPaymentTypeRepository _paymentTypeRepository;
        IDocumentTypeRepository _documentTypeRepository;
        /// <summary>
        /// Image service proxy, created on the first remote GetFile or SaveFile and then reused by
        /// this instance.
        /// </summary>
        IFileAccess _imageSvc;
        /// <summary>
        /// User set by Init; GetPDFForWeb falls back to it when no web user is passed.
        /// </summary>
        long _loggedinUserId;
        /// <summary>
        /// Static, so the first instance that stamps fixes the stamper for the whole process.
        /// ClearCache does not reset it.
        /// </summary>
        static IStampText _stamper; 
        /// <summary>
        /// Only stores the dependencies. No repository is usable for this user until Init is
        /// called.
        /// </summary>
        public ImageManagementService(  IImageManagementRepository imageManagementRepository
                                        , ISettingRepository settingRepository
                                        , IDocumentImageRepository documentImageRepository
                                        , IPermissionService permissionService
                                        , ILookupListRepository lookupListRepository
                                        , IEndorsementRepository endorsementRepository
                                        , IUserRepository userRepository
                                        , IPaymentTypeRepository paymentTypeRepository
                                        , IDocumentTypeRepository documentTypeRepository
                                        )
        {
            _imageManagementRepository = imageManagementRepository;
            _settingRepository = settingRepository;
            _documentImageRepository = documentImageRepository;
            _permissionService = permissionService;
            _lookupListRepository = lookupListRepository;
            _endorsementRepository = endorsementRepository;
            _userRepository = userRepository;
            _paymentTypeRepository = paymentTypeRepository;
            _documentTypeRepository = documentTypeRepository;


            

        }

        /// <summary>
        /// Must run before any other call. Each repository gets the same user id, and the endpoint
        /// decides where GetFile and SaveFile go.
        /// </summary>
        public void Init(long loggedinUserId, string serviceEndPoint)
        {
            _loggedinUserId = loggedinUserId;
            _imageservice_endpoint_address = serviceEndPoint;
            _imageManagementRepository.Init(loggedinUserId, serviceEndPoint);
            _settingRepository.Init(loggedinUserId);
            _documentImageRepository.Init(loggedinUserId);
            _permissionService.Init(loggedinUserId);
            _lookupListRepository.Init(loggedinUserId);
            _endorsementRepository.Init(loggedinUserId);
            _userRepository.Init(loggedinUserId);
            _paymentTypeRepository.Init(loggedinUserId);
            _documentTypeRepository.Init(loggedinUserId);
        }
        #region Utilities
        /// <summary>
        /// Chooses the stamper only while none exists. A "stamplogic" value of 1 selects TextToTiff
        /// and 2 selects AtalaStamp. Anything else picks AnnotateStamp, including a missing or
        /// non-numeric value, because TryParse then leaves 0.
        /// </summary>
        private void SetStamper()
        {
            if (_stamper == null)
            {
                string val = ConfigurationManager.AppSettings["stamplogic"] ?? "";
                int iValue = 0;
                int.TryParse(val, out iValue);
                switch (iValue)
                {
                    case 1:
                        _stamper = new TextToTiff();
                        break;
                    case 2:
                        _stamper = new AtalaStamp();
                        break;
                    default:
                        _stamper = new AnnotateStamp();
                        break;
                }

            }
        }
        /// <summary>
        /// Removes the Stamp based on the current stamper
        /// </summary>
        /// <param name="image">Image to remove stamp from</param>
        /// <param name="settings">DPI settings</param>
        /// <returns></returns>
        private byte[] PerformRemoveStamp(byte[] image,SortedList<string,string> settings)
        {
            // Makes sure a stamper exists before the first use.
            SetStamper();
            return _stamper.RemoveStamp(image, settings);
         }
        

        /// <summary>
        /// Stamp the image based on the stamper configured
        /// </summary>
        /// <param name="image">Image to be stamped</param>
        /// <param name="settings">DPI settings</param>
        /// <returns></returns>
        private byte[] PerformStamp(byte[] image, SortedList<string, string> settings)
        {
            // The start time is read before the try so the finally block can log how long the call
            // took, whether it succeeded or failed.
            DateTime stampstart = DateTime.Now;
            try
            {
                SetStamper();
                return _stamper.Stamp(image, settings);
            }
            catch (Exception ex)
            {
                // Any stamper failure reaches callers as this wrapper, with the cause kept as the
                // inner exception.
                throw new Exception("Image Could Not Be Stamped.", ex);
            }
            finally
            {
                DateTime stampend = DateTime.Now;
                TimeSpan stamptime = stampend.Subtract(stampstart);
                // Milliseconds come first even though they are argument {1}. For example, 1.5
                // seconds logs "Stamping Time: 1500 Miliseconds (1.5 Seconds)".
                string text = String.Format("Stamping Time: {1} Miliseconds  ({0} Seconds)",stamptime.TotalSeconds, stamptime.TotalMilliseconds);
                TraceLogging.LogInfo(text);
            }
        }

        /// <summary>
        /// Settings are read once from the repository into a static retriever and shared by every
        /// instance until ClearCache.
        /// </summary>
        static TaxDeed.Domain.Entities.Setting.Retriever _retriever;
        TaxDeed.Domain.Entities.Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Domain.Entities.Setting.Retriever(_settingRepository.GetAll().ToList());
                }
                return _retriever;
            }
        }
        /// <summary>
        /// Lookup lists are cached the same way and used when filling in stamp variables.
        /// </summary>
        static Domain.Entities.LookupListRetriever _lookupRetriever;
        Domain.Entities.LookupListRetriever LookupRetriever {
            get
            {
                if (_lookupRetriever == null)
                {
                    _lookupRetriever = new Domain.Entities.LookupListRetriever(_lookupListRepository.GetAll().ToList());

                }
                return _lookupRetriever;
            }
        }
        /// <summary>
        /// Endorsement definitions are cached statically. They drive which stamp GetClerkStamp
        /// picks and whether StampDocumentImage runs at all.
        /// </summary>
        static List<Domain.Entities.Endorsement> _endorsements;
        public List<Domain.Entities.Endorsement> Endorsements {
           get 
            {
                if (_endorsements == null)
                {
                    _endorsements = _endorsementRepository.GetAll().ToList();
                }
                return _endorsements; 
            } 
        }
        /// <summary>
        /// The user list is passed to ReplaceStampVariables.
        /// </summary>
        static List<Domain.Entities.User> _users;
        public List<Domain.Entities.User> Users
        {
            get
            {
                if (_users == null)
                {
                    _users = _userRepository.GetAll().ToList();
                }
                return _users;
            }
        }
        /// <summary>
        /// Call this when new cases are in session so our _endorsements are refreshed
        /// Better solution is to have server side manage endorsements instead of this.
        /// </summary>
        public static void ClearCache()
        {
            // These are shared statics, so clearing them forces every instance to reload on its
            // next read.
            _endorsements = null;
            _users = null;
            _lookupRetriever = null;
            _retriever = null;
        }
        
        #endregion
        #region Stamping

        /// <summary>
        /// With the default of -1 every image is considered. Otherwise only the image whose
        /// ImageSequence matches is considered. For example, with sequences 1, 2 and 3 and
        /// imageSequence 3, only the third image can be unstamped.
        /// </summary>
        public Document RemoveStampDocumentImage(Case tcase, Document doc, int imageSequence = -1)
        {
            // The page total comes from NormalImages while the loop walks all DocumentImages in
            // sequence order. The total and each image's sequence choose its stamp type.
            int total = doc.NormalImages.Count();
            int cnt = 0;
            bool processImage = (imageSequence == -1);
            foreach (var docimg in doc.DocumentImages.OrderBy(t => t.ImageSequence))
            {
                cnt++;
                processImage = imageSequence != -1 ? imageSequence == docimg.ImageSequence : true;
                if (processImage)
                {
                    // Only images that are endorsed or allow an added stamp are unstamped; others
                    // are skipped.
                    if (!(docimg.Endorsed.GetValueOrDefault() || docimg.AllowAddStamp))
                    {
                        processImage = false;
                        continue;
                    }
                }
                if (processImage)
                {
                    PerformRemoveStampOnDocumentImage(tcase, doc, total, cnt, docimg);
                }
            }
            return doc;
        }

        /// <summary>
        /// Mirrors PerformStampOnDocumentImage but clears Endorsed instead of setting it. The same
        /// endorsement lookup is used so the stamper removes what it placed.
        /// </summary>
        private void PerformRemoveStampOnDocumentImage(Case order, Document doc, int total, int cnt, DocumentImage docimg)
        {
            EndorsementStampType type = Document.GetStampType(total, docimg.ImageSequence.GetValueOrDefault());
            TaxDeed.Domain.Entities.DocumentImageSaveProps saveProps = new DocumentImageSaveProps(Setting.Prefs);
            // Passes floating = true so floating endorsements are returned here rather than
            // filtered out.
            TaxDeed.Domain.Entities.EndorsementStamp stamp = GetClerkStamp(order, doc, docimg, type, null, null, true);
            if (stamp == null) 
            {
                return;
            }
            // A floating stamp is not written into the image bytes, so only the flags change.
            if (stamp.PageSideToApplyAnnotation == "FLOATING")
            {
                docimg.Endorsed = false;
                docimg.ModifyDate = DateTime.Now;
                docimg.ReStampImage = false;
                return; //Should not modify the actual image for floating
            }
            byte[] outimage = null;
            // Loads the bytes through the TempImageBytes cache, fetching from the share if needed.
            byte[] stampimage = GetImage(docimg);
            outimage = PerformRemoveStamp(stampimage, stamp.CreateStampSettings(SaveFormat.Tiff,this.Setting));
            if (outimage != null)
            {
                // The new bytes are stored with save properties built from the cached settings,
                // and the image-state flags are reset only when the stamper returned an image.
                docimg.SetImageBytes(outimage, saveProps);
                docimg.Endorsed = false;
                docimg.ModifyDate = DateTime.Now;
                docimg.ReStampImage = false;
                TraceLogging.LogInfo("StampDocumentImage");
            }
        }

        /// <summary>
        /// Document types are cached per instance, not statically, and ClearCache does not reset
        /// them.
        /// </summary>
        List<Domain.Entities.DocumentType> _doctypes;
        public List<Domain.Entities.DocumentType> DocTypes {
            get
            {
                if (_doctypes == null)
                {
                    _doctypes = _documentTypeRepository.GetAll();
                }
                return _doctypes;
            }
        
        }
        /// <summary>
        /// Checks several gates in order and returns the document unchanged at the first one that
        /// fails. The gates are: there are endorsements; the stamp-on-add setting is on, or its
        /// e-record-only variant is on and the e-record status trims and uppercases to "RECORDED";
        /// the document type, if found, allows stamping; a first, middle or last endorsement
        /// exists; and the document is not an existing one created on or before the no-stamp date.
        /// </summary>
        public Document StampDocumentImage(Case tcase, Document doc, int imageSequence = -1)
        {
            if (this.Endorsements == null || this.Endorsements.Count==0)
            { 
                return doc; 
            }
            if (!this.Setting.StampDocumentImagesOnAdd)
            {
                if (!this.Setting.StampDocumentImagesOnAddErecordOnly)
                {
                    return doc;
                }
                else
                {
                    if (doc.ERecordStatus.NullSafeTrimToUpper() != "RECORDED")
                    {
                        return doc;
                    }
                }
            
            }
            if (doc != null)
            {
                // Only a positive type id with a matching type can block stamping. An unknown or
                // missing type lets stamping go ahead.
                if (doc.DocumentTypeId.GetValueOrDefault() > 0)
                {
                    Domain.Entities.DocumentType dt = DocTypes.FirstOrDefault(t => t.Id == doc.DocumentTypeId.GetValueOrDefault());
                    if (dt != null && dt.Id > 0)
                    {
                        if (!dt.StampImage.GetValueOrDefault())
                        { return doc; }
                    }
                }
            }
            if ( 
                !(this.Endorsements.Any(t => t.Code.NullSafeTrimToLower() == "first") ||
                this.Endorsements.Any(t => t.Code.NullSafeTrimToLower() == "middle") ||
                this.Endorsements.Any(t => t.Code.NullSafeTrimToLower() == "last"))
                )
            { return doc; }
            var nostampdate = this.Setting.NoStampBeforeDate();
            // New documents with Id 0 skip the date check and are always eligible.
            if (doc.Id > 0 && doc.CreateDate <= nostampdate) { return doc; }
            int total = doc.NormalImages.Count();
            int cnt = 0;
            bool processImage = (imageSequence == -1);
            foreach (var docimg in doc.DocumentImages.OrderBy(t => t.ImageSequence))
            {
                cnt++;
                processImage = imageSequence != -1 ? imageSequence == docimg.ImageSequence : true;
                if (processImage)
                {
                    // Unlike removal, this skips images that are already endorsed unless they
                    // allow an added stamp, so a page is not stamped twice by default.
                    if (docimg.Endorsed.GetValueOrDefault() && !docimg.AllowAddStamp)
                    {
                        processImage = false;
                        continue;
                    }
                }
                if (processImage)
                {
                    PerformStampOnDocumentImage(tcase, doc, total, cnt, docimg);
                }
            }
            return doc;
        }

        /// <summary>
        /// Picks the stamp for the page position and applies it. A null stamp leaves the image
        /// untouched, and a floating one only marks the image endorsed.
        /// </summary>
        private void PerformStampOnDocumentImage(Case order, Document doc, int total, int cnt, DocumentImage docimg)
        {
            EndorsementStampType type = Document.GetStampType(total, docimg.ImageSequence.GetValueOrDefault());
            TaxDeed.Domain.Entities.DocumentImageSaveProps saveProps = new DocumentImageSaveProps(Setting.Prefs);
            TaxDeed.Domain.Entities.EndorsementStamp stamp = GetClerkStamp(order, doc, docimg, type, null, null, true);
            if (stamp == null)
            {
                return;
            }
            if (stamp.PageSideToApplyAnnotation == "FLOATING")
            {
                docimg.Endorsed = true;
                docimg.ModifyDate = DateTime.Now;
                docimg.ReStampImage = false;
                return; //Should not modify the actual image for floating
            }
            byte[] outimage = null;
            byte[] stampimage = GetImage(docimg);            
            // Stamp settings are built for TIFF output from the endorsement and the cached
            // settings.
            outimage = PerformStamp(stampimage, stamp.CreateStampSettings(SaveFormat.Tiff,this.Setting));
            if (outimage != null)
            {
                docimg.SetImageBytes(outimage, saveProps);
                docimg.Endorsed = true;
                docimg.ModifyDate = DateTime.Now;
                docimg.ReStampImage = false;
                TraceLogging.LogInfo("StampDocumentImage");
            }
        }

        /// <summary>
        /// Chooses one endorsement for the stamp type and returns the stamp built from its text
        /// after variable substitution, or null when none fits. Info, StampOnly and QCStamp match
        /// an endorsement code equal to the enum name in lower case. Without a payment, the
        /// page-position types, label, transfer form and Page1 to Page4 are matched by code. With a
        /// payment, only the PaymentType type resolves, through the payment type's endorsement id.
        /// Any other type paired with a payment yields null.
        /// </summary>
        public Domain.Entities.EndorsementStamp GetClerkStamp(TaxDeed.Domain.Entities.Case order, Document doc, DocumentImage docimg, Domain.Entities.EndorsementStampType type, Domain.Entities.Receipt receipt, Domain.Entities.ReceiptPayment payment, bool floating = false)
        {
            string text = "";
            //deprecated for now
            Domain.Entities.DocumentType documenttype = null;
            
            //we need a document to look at dates otherwise
            //any date payment text will not be replaced properly
            if (doc == null && order != null)
            {
                // Without a document, the case's first document supplies the dates used by the
                // text variables.
                if (order.Documents.Count > 0)
                {
                    doc = order.Documents.ToList()[0];
                }
            }
            TaxDeed.Domain.Entities.Endorsement endorsement = null;
            if (type == EndorsementStampType.Info)
            {
                endorsement = this.Endorsements.Where(x => x.Code.ToLower().Trim() ==EndorsementStampType.Info.ToString().ToLower()).FirstOrDefault();
            }
            else if (type == EndorsementStampType.StampOnly)
            {
                endorsement = this.Endorsements.Where(x => x.Code.ToLower().Trim() == EndorsementStampType.StampOnly.ToString().ToLower()).FirstOrDefault();
            }
            else if (type == EndorsementStampType.QCStamp)
            {
                endorsement = this.Endorsements.Where(x => x.Code.ToLower().Trim() == EndorsementStampType.QCStamp.ToString().ToLower()).FirstOrDefault();
            }
            else if (payment == null)
            {
                Domain.Entities.Endorsement firstn = this.Endorsements.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == "first");
                Domain.Entities.Endorsement middlen = this.Endorsements.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == "middle");
                Domain.Entities.Endorsement lastn = this.Endorsements.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == "last");
                Domain.Entities.Endorsement labeln = this.Endorsements.FirstOrDefault(t => t.Code.NullSafeTrimToLower() == "label");
                if (type == EndorsementStampType.First)
                {
                    // First, middle, last and label endorsements are used only when they exist
                    // with a positive Id.
                    if (type == EndorsementStampType.First && firstn != null && firstn.Id > 0)
                    {
                        endorsement = firstn;
                    }
                }
                else if (type == EndorsementStampType.Middle)
                {
                    if (type == EndorsementStampType.Middle && middlen != null && middlen.Id > 0)
                    {
                        endorsement = middlen;
                    }


                }
                else if (type == EndorsementStampType.Last)
                {
                    if (type == EndorsementStampType.Last && lastn != null && lastn.Id > 0)
                    {
                        endorsement = lastn;
                    }

                }
                else if (type == EndorsementStampType.Label)
                {
                    if (type == EndorsementStampType.Label && labeln != null && labeln.Id > 0)
                    {
                        endorsement = labeln;
                    }

                }
                else if (type == EndorsementStampType.TransferForm)
                {
                    // First throws InvalidOperationException when no endorsement has the code
                    // "transferformlabel", unlike the other branches, which yield null.
                    endorsement = this.Endorsements.First(t => t.Code.NullSafeTrimToLower() == "transferformlabel");
                }
                else if (type == EndorsementStampType.Page1 || type == EndorsementStampType.Page2 || type == EndorsementStampType.Page3 || type == EndorsementStampType.Page4)
                {
                    // The page types match a code equal to the enum name, so Page2 looks for
                    // "page2".
                    endorsement = this.Endorsements.Where(x => x.Code.ToLower().Trim() == Enum.GetName(typeof(TaxDeed.Domain.Entities.EndorsementStampType), type).ToString().Trim().ToLower()).FirstOrDefault();
                }
            }
            else if (type == EndorsementStampType.PaymentType)
            {
                if (payment.PaymentTypeId.GetValueOrDefault() > 0)
                {
                    TaxDeed.Domain.Entities.PaymentType pt = this.PaymentTypes.Where(x => x.Id == payment.PaymentTypeId.Value).FirstOrDefault();

                    if (pt != null && pt.EndorsementId.HasValue)
                    {
                        // An endorsement id that matches no endorsement leaves the endorsement
                        // null, so no stamp is returned.
                        endorsement = this.Endorsements.FirstOrDefault(t => t.Id == pt.EndorsementId.Value);
                    }
                }
            }
            // Floating endorsements are returned only when the caller passes floating = true.
            // Callers that leave the default get null for them.
            if (endorsement == null || (!floating && endorsement.PageSideToApplyAnnotation == "FLOATING")) { return null; }
            string endorsementtext = endorsement.EndorsementText;
            bool isbarc = false;
            // A leading "[" marks barcode text. It is removed before variables are replaced and
            // put back afterwards, so the substitution never sees it.
            if (endorsement.IsBarcode.GetValueOrDefault() && endorsementtext.StartsWith("["))
            {
                endorsementtext = endorsementtext.Substring(1);
                isbarc = true;
            }
            // Case, document, image and settings variables are replaced first, then receipt and
            // payment variables in a second pass.
            endorsementtext = Stamps.ReplaceStampVariables(endorsementtext, order, doc, docimg, receipt, this.Setting.Prefs, this.Users, this.LookupRetriever, null, payment,null);
            endorsementtext = Stamps.ReplaceStampVariables(endorsementtext, receipt, payment, this.Users);
            if (isbarc)
            {
                endorsementtext = "[" + endorsementtext;
            }
            TraceLogging.LogInfo("GetClerk Stamp - Before getstamp");
            return Domain.Entities.EndorsementStamp.GetStamp(endorsement, endorsementtext);
        }
        #endregion
        #region Retrieving / Saving
        /// <summary>
        /// Payment types are cached per instance for the PaymentType stamp lookup.
        /// </summary>
        List<TaxDeed.Domain.Entities.PaymentType> _paymentTypes;
        public List<Domain.Entities.PaymentType> PaymentTypes
        {
            get 
            {
                if (_paymentTypes == null)
                {
                    _paymentTypes = _paymentTypeRepository.GetAll().ToList();

                }
                return _paymentTypes; 
            }
        }
        
        /// <summary>
        /// Casts to DocumentImage, so it expects a DocumentImage behind the interface.
        /// </summary>
        public byte[] GetImage(IImage image)
        {
            return GetImage((TaxDeed.Domain.Entities.DocumentImage)image);

        }
        public byte[] GetImage(DocumentImage docImage)
        {

            // An image without a path lives only in memory. ImageBytes are copied into
            // TempImageBytes when present; otherwise whatever TempImageBytes holds, possibly null,
            // is returned.
            if ((docImage.ImagePath ?? "").Trim() == String.Empty)
            {
                if (docImage.ImageBytes == null)
                {
                    return docImage.TempImageBytes;
                }
                else
                {
                    docImage.TempImageBytes = docImage.ImageBytes;
                    return docImage.TempImageBytes;

                }
            }
            string share = docImage.ImageShare ?? "";
            // TempImageBytes acts as the cache. Once filled, later calls return it without reading
            // the share again.
            if (docImage.TempImageBytes == null)
            {
                //we need to get the actual image or the image from the share
                if (!share.EndsWith(@"\") && share != "")
                {
                    // Adds a separator between share and path only when the share is non-empty and
                    // lacks one. For example, share "S" and path "P.tif" give "S\P.tif", "S\" is
                    // used as is, and an empty share gives "P.tif".
                    share = share + @"\";
                }
                docImage.TempImageBytes = GetFile(share + docImage.ImagePath);
            }
            return docImage.TempImageBytes;
        }
        /// <summary>
        /// Get the image from the image management repository
        /// </summary>
        /// <param name="file">Full path of the image file</param>
        /// <returns>TIF image as byte array</returns>
        public byte[] GetFile(string file)
        {
            TraceLogging.LogInfo("GetFile - " + file);
            // Counts retries, not attempts. With TimeDelay.DefaultNumberofRetries at N, a file is
            // tried up to N + 1 times, with TimeDelay.ProcessTimeDelay(cnt) before each retry.
            int cnt = 0;
            while (true)
            {
                try
                {
                    
                    // An empty endpoint, the default until Init sets one, reads through the
                    // repository.
                    if (_imageservice_endpoint_address.IsEmpty())
                    {
                        return _imageManagementRepository.GetFile(file);
                    }
                    else
                    {
                        if (_imageSvc == null)
                        {
                            _imageSvc = ImageProxyHelper.GetImageService(this._imageservice_endpoint_address);

                        }
                        return _imageSvc.GetFile(file);

                    }
                    
                    
                }
                catch (Exception ex)
                {
                    if (cnt < TimeDelay.DefaultNumberofRetries)
                    {
                        cnt++;                        
                        TimeDelay.ProcessTimeDelay(cnt);
                        continue;
                    }
                    else
                    {
                        // After the last retry the failure is logged with the file name and
                        // rethrown wrapped, keeping the original as the inner exception.
                        TraceLogging.LogInfo("GetFile - " + file + " Exception=" + ex.ToString());
                        throw new Exception("GetFile: " + ex.Message, ex);
                    }
                }
                break;
            }
        }
        /// <summary>
        /// Set by Init. It decides between the repository and the image service for GetFile and
        /// SaveFile.
        /// </summary>
        string _imageservice_endpoint_address = "";
        public void SaveFile(string share, string file, byte[] ba)
        {
            // Read-only users return without writing and without an error.
            if (TaxDeedConnection.ReadOnlyUser)
            { return; }
            // Same retry scheme as GetFile: up to TimeDelay.DefaultNumberofRetries delayed
            // retries, then a logged, wrapped exception.
            int cnt = 0;
            while (true)
            {
                try
                {
                    if (_imageservice_endpoint_address.IsEmpty())
                    {
                        _imageManagementRepository.SaveFile(share,file, ba);
                    }
                    else
                    {
                        // A failure to create or call the service proxy falls back to writing
                        // through the repository. Only a repository failure reaches the retry
                        // loop.
                        try
                        {
                            if (_imageSvc == null)
                            {
                                _imageSvc = ImageProxyHelper.GetImageService(this._imageservice_endpoint_address);

                            }
                            _imageSvc.SaveFile(share,file, ba);
                        }
                        catch
                        {
                            _imageManagementRepository.SaveFile(share, file, ba);
                        }
                    }

                }
                catch (Exception ex)
                {
                    if (cnt < TimeDelay.DefaultNumberofRetries)
                    {
                        cnt++;
                        
                        TimeDelay.ProcessTimeDelay(cnt);
                        continue;
                    }
                    else
                    {
                        TraceLogging.LogInfo("SaveFile - " + share + file + " Exception=" + ex.ToString());
                        throw new Exception("SaveFile: " + ex.Message, ex);
                    }
                }
                break;
            }
        }
        /// <summary>
        /// Saves every document's images under the case's file-safe case number, which SaveImage
        /// uses in the case-number folder layout.
        /// </summary>
        public void SaveDocumentImages(Domain.Entities.Case caseItem)
        {
            foreach (var doc in caseItem.Documents)
            {
                SaveDocumentImages(doc, caseItem.FileSafeCaseNumber);
            }
        }
        /// <summary>
        /// Each image decides for itself whether it needs saving, based on its dirty flag.
        /// </summary>
        public void SaveDocumentImages(Domain.Entities.Document doc, string caseNumber)
        {
            foreach (var img in doc.DocumentImages)
            {
                SaveImage(img, caseNumber);
            }
        }
        /// <summary>
        /// Save properties built once per instance from all settings and shared by UpdateImage,
        /// GetSaveProps and SaveImage.
        /// </summary>
        TaxDeed.Domain.Entities.DocumentImageSaveProps _diProps;
        /// <summary>
        /// Stores new bytes on the image using the cached save properties. Nothing reaches storage
        /// until SaveImage runs.
        /// </summary>
        public void UpdateImage(Domain.Entities.DocumentImage docImage, byte[] bytes)
        {
            if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(_settingRepository.GetAll());
                
            }
            docImage.SetImageBytes(bytes, _diProps);
        }
        public void UpdateImage(Domain.Entities.DocumentImage docImage, string file)
        {
            // A missing file is silently ignored and leaves the image unchanged.
            if (System.IO.File.Exists(file))
            {
                UpdateImage(docImage, System.IO.File.ReadAllBytes(file));
            }
        }
        public void UpdateImage(IImage docImage, byte[] bytes)
        {
            // The "as" cast turns anything that is not a DocumentImage into null before the call.
            UpdateImage(docImage as TaxDeed.Domain.Entities.DocumentImage, bytes);

        }
        public void UpdateImage(IImage docImage, String file)
        {
            UpdateImage(docImage as TaxDeed.Domain.Entities.DocumentImage, file);

        }

/// <summary>
/// Returns the same lazily built properties that SaveImage and UpdateImage use.
/// </summary>
public TaxDeed.Domain.Entities.DocumentImageSaveProps GetSaveProps()
{
 if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(_settingRepository.GetAll());
                
            }
            return _diProps;

}
        /// <summary>
        /// Writes one dirty image and its record. The steps are: add or modify the record; when
        /// images are not stored in blobs, build a share path from the image Id and write the bytes
        /// there; save the unit of work; then clear the dirty flag. The Id must be nonzero by the
        /// time the path is built, otherwise this throws before any file is written.
        /// </summary>
        void SaveImage(Domain.Entities.DocumentImage docImage, string caseNumber)
        {
            
            if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(_settingRepository.GetAll());
                
            }
            // Clean images are logged and skipped, so repeated saves write nothing new.
            if (!docImage.IsImageDirty)
            { TraceLogging.LogInfo("SaveImage - Image Not Dirty - Not Saved " + docImage.ToString()); return; }
            if (docImage.Id == 0)
            {
                _documentImageRepository.Add(docImage);
            }
            else
            { _documentImageRepository.Modify(docImage); }
            if (!_diProps.StoreDocumentImagesInBlob)
            {
                string suffix = "";
                // The suffix is "_" plus the trimmed image type, so an image type "N" with Id 42
                // ends the file name in "42_N.tif".
                suffix = "_" + docImage.ImageType.NullSafeTrim();

                docImage.ImageShare = _diProps.GetDocumentImagesShare();
                string shareimagefile = _diProps.GetDocumentImagesPath();
                var now = DateTime.Now;

                // The case-number layout puts files under path, case number, then Id and suffix
                // with ".tif". The other layout uses the current year, month and day folders
                // without zero padding, so March is "3".
                if (_diProps.UseCaseNumberLayout())
                {
                    shareimagefile = shareimagefile + caseNumber + "\\";
                    if (docImage.Id == 0) { throw new Exception("Cannot save image, Id is zero"); }
                    shareimagefile = shareimagefile + docImage.Id.ToString() + suffix + ".tif";
                }
                else
                {
                    shareimagefile = shareimagefile + now.Year.ToString() + "\\";
                    shareimagefile = shareimagefile + now.Month.ToString() + "\\";
                    shareimagefile = shareimagefile + now.Day.ToString() + "\\";
                    if (docImage.Id == 0) { throw new Exception("Cannot save image, Id is zero"); }
                    shareimagefile = shareimagefile + docImage.Id.ToString() + suffix + ".tif";
                }
                TraceLogging.LogInfo("SaveImage " + docImage.ToString());
                // With no bytes in memory, nothing is written and ImagePath keeps its old value,
                // but the record is still saved below.
                if (docImage.TempImageBytes == null)
                {
                    TraceLogging.LogInfo("SaveImage - TempImageBytes = NULL " + docImage.ToString());
                }
                else
                {
                    //WE'RE GOING TO STORE THE FILE IN THE SHARE FOR FUTURE REFERENCE
                    SaveFile(_diProps.GetDocumentImagesShare(), shareimagefile, docImage.TempImageBytes);
                    if (docImage.TempImageBytes == null)
                    {
                        TraceLogging.LogInfo("SaveImage - TempImageBytes = NULL 2nd check " + docImage.ToString());
                    }
                    else
                    {
                        // ImagePath is updated only after SaveFile returns, so a failed write
                        // leaves the record pointing at the previous file.
                        docImage.ImagePath = shareimagefile;
                    }
                }


            }
            // Saving the unit of work persists the Add or Modify and the share and path changes
            // together. The dirty flag is cleared only after that succeeds.
            _documentImageRepository.UnitofWork.Save();
            docImage.IsImageDirty = false;
        }

        /// <summary>
        /// Get document as a multipage tiff
        /// </summary>
        /// <param name="doc">document object</param>
        /// <returns>Null if no pages, otherwise byte array</returns>
        public byte[] GetMultiPageTiff(IImages doc, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            // The "as" cast yields null for anything that is not a Document, and that gives a null
            // result.
            return GetMultiPageTiff(doc as TaxDeed.Domain.Entities.Document, imgtype);
        }
        public byte[] GetMultiPageTiff(Domain.Entities.Document doc, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            // Returns null for a missing document or an empty image set. Otherwise the pages are
            // combined in sequence order into one TIFF.
            if (doc == null) { return null; }
            var pages = this.GetDocumentPages(doc,imgtype);
            if (pages == null) { return null; }
            return Tiff.FromSinglePagesToMultiPage(pages.ToList());
        }
        public byte[] GetPDF(IImages doc, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            return GetPDF(doc as TaxDeed.Domain.Entities.Document, imgtype);
        }

        public byte[] GetPDF(Document doc, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            if (doc == null) { return null; }
            // Pages, or null when the set is empty, go straight to the PDF converter.
            return ConvertTifToPDFOrig.Convert(GetDocumentPages(doc,imgtype));
        }
        /// <summary>
        /// Picks what the viewer may see from their rights. Without Reader rights the result is
        /// null. Redactor rights select the NonHiddenImages set, otherwise the HiddenImages set.
        /// NewRedactor rights include pages flagged HideFromWeb; without them those pages are
        /// dropped.
        /// </summary>
        public byte[] GetPDFForWeb(Domain.Entities.Document doc,long webUser=0)
        {
            if (doc == null) { return null; }

            // A web user of 0 means the user given to Init is checked instead.
            long useWebUser = webUser; //IF Web User should be the logged in user
            if (useWebUser == 0)
            {
                useWebUser = this._loggedinUserId;
            }
            
            //As long as user can see the document, they can see the pdf.. even if a document isnt confed but image is

            if (!_permissionService.DoesHavePermission(RightConstants.Reader.ToString(),useWebUser)) { return null; }
            TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype = _permissionService.DoesHavePermission(RightConstants.Redactor.ToString(), useWebUser) ? ImageType.NonHiddenImages : ImageType.HiddenImages;
            bool showhidden=_permissionService.DoesHavePermission(RightConstants.NewRedactor.ToString(), useWebUser);
            return ConvertTifToPDFOrig.Convert(showhidden ? GetDocumentPages(doc, imgtype) : GetNonHiddenDocumentPages(doc, imgtype));
        }
        /// <summary>
        /// Same as GetPDF but leaves out pages flagged HideFromWeb.
        /// </summary>
        public byte[] GetNonHiddenPDF(Domain.Entities.Document doc, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            if (doc == null) { return null; }
            return ConvertTifToPDFOrig.Convert(GetNonHiddenDocumentPages(doc, imgtype));
        }

        public byte[][] GetNonHiddenDocumentPages(IImages ImageCollection, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            // A missing collection or an empty set gives null. If every page is hidden, the result
            // is an empty array instead.
            if (ImageCollection == null || ImageCollection.GetImageSet(imgtype).Count() == 0)
            {
                return null;
            }
            List<IImage> docgoodimages = new List<IImage>();
            string share = "";
            foreach (var img in ImageCollection.GetImageSet(imgtype).OrderBy(t => t.ImageSequence))
            {
                // Pages are kept in ImageSequence order and included unless HideFromWeb is true; a
                // null flag counts as visible.
                if (!img.HideFromWeb.GetValueOrDefault()) { docgoodimages.Add(img); }
            }
            byte[][] images = new byte[docgoodimages.Count()][];
            for (int i = 1; i <= docgoodimages.Count(); i++)
            {
                IImage img = docgoodimages.ElementAt(i - 1);
                byte[] ba = GetImage(img);
                images[i - 1] = ba;
            }
            return images;
        }


        /// <summary>
        /// Returns null when the set is empty. Pages are kept in sequence order.
        /// </summary>
        public byte[][] GetDocumentPages(IImages ImageCollection, TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging.ImageType imgtype)
        {
            if (ImageCollection == null || ImageCollection.GetImageSet(imgtype).Count() == 0)
            {
                return null;
            }

            // The set is fetched and sorted again on each pass, and element i - 1 of the sorted
            // set fills slot i - 1. A page whose bytes cannot be loaded leaves a null entry.
            byte[][] images = new byte[ImageCollection.GetImageSet(imgtype).Count()][];
            for (int i = 1; i <= ImageCollection.GetImageSet(imgtype).Count(); i++)
            {
                IImage img = ImageCollection.GetImageSet(imgtype).OrderBy(t => t.ImageSequence).ElementAt(i - 1);
                
                // Goes through GetImage, so cached TempImageBytes are reused and only uncached
                // share images are fetched.
                byte[] ba = GetImage(img);

                images[i - 1] = ba;
            }
            return images;
        }
        #endregion
    }
}
