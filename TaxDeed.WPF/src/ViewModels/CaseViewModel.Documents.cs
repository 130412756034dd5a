/*
 * Document commands for a case: e-recording the selected document, importing scanned title
 * documents through an external link program, adding, deleting and scanning documents, and linking
 * document images to a check request. E-recording builds direct and reverse name lists from the
 * case parties according to the document type, lets the user edit them in a window, then submits
 * and saves. The import runs in stages: the prompt's Closed handler stores the lookup text and the
 * action in _lookupDoc and _timerAction, then starts the shared timer, whose tick runs the action
 * on the UI thread. SelectedCase and SelectedDocument are the shared state every command reads or
 * replaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Unity;
using Telerik.Windows.Controls;
using TaxDeed.Domain;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.Infrastructure.CrossCutting.Utilities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.ImageViewer;
using TaxDeed.WPF.Utility;
using Timer = System.Windows.Forms.Timer;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;

namespace TaxDeed.WPF.ViewModels
{
    public partial class CaseViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Commands

        /// <summary>
        /// Guards run in order: a document must be selected and must have images. An existing
        /// e-record blocks resubmission: status "recorded" is final, any status other than "error"
        /// counts as pending, and only "error" allows a retry.
        /// </summary>
        private void ERecord()
        {
            if (SelectedDocument == null)
            {
                _messageBoxService.Show("Select a Document to E-Record", "Document Not Selected");
                return;
            }

            if (SelectedDocument.DocumentImages.Count == 0)
            {
                _messageBoxService.Show("Document cannot be record without images.", "Document Does Not Have Images");
                return;
            }

            if (SelectedDocument.ERecordId > 0)
            {
                var er = ServiceLocator.ERecordService.ById(SelectedDocument.ERecordId.GetValueOrDefault());
                if (er.Status.CompareValue() == "recorded")
                {
                    _messageBoxService.Show("This document is already recorded, cannot record again, copy images to another document if you want to record again.", "Cannot ERecord");
                    return;
                }
                else if (er.Status.CompareValue() != "error")
                {
                    _messageBoxService.Show("ERecord is still pending, cannot record again.", "Cannot ERecord");
                    return;
                }
            }


            bool ImagesNeedSaving = false;

            // A new document, or any image whose Id is still 0, triggers a Save before submission;
            // the loop stops at the first unsaved image.
            ImagesNeedSaving = (SelectedDocument.Id == 0);

            foreach (DocumentImage di in SelectedDocument.DocumentImages)
            {
                if (di.Id == 0)
                {
                    ImagesNeedSaving = true;
                    break;
                }
            }

            if (ImagesNeedSaving)
            {
                Save();
            }

            ERecParms parms = new ERecParms();

            parms.CaseItem = SelectedCase;
            parms.DocumentTypeId = SelectedDocument.DocumentTypeId.GetValueOrDefault();


            DocumentType docType = ServiceLocator.DocumentTypeService.ById(parms.DocumentTypeId);

            // When the document type is missing or unsaved, the defaults are the owners as direct
            // names and the last bidder or buyer as reverse names.
            if (docType == null || docType.Id == 0)
            {
                parms.DirectNames = GetOwners();
                parms.ReverseNames = GetLastBidderBuyer();
            }
            else
            {
                // direct names
                switch ((docType.ERecordDirectNames).CompareValue())
                {
                    case "bidder":
                        parms.DirectNames = GetLastBidderBuyer();
                        break;
                    case "owner":
                    case "":
                        parms.DirectNames = GetOwners();
                        break;
                    case "mailings":
                        parms.DirectNames = GetMailingParties();
                        break;
                    default:
                        parms.DirectNames = docType.ERecordDirectNames.NullSafeTrim().ToUpper();
                        break;
                }
                //reverse names
                switch ((docType.ERecordReverseNames).CompareValue())
                {
                    case "owner":
                        parms.ReverseNames = GetOwners();
                        break;
                    case "bidder":
                    case "":
                        parms.ReverseNames = GetLastBidderBuyer();
                        break;
                    case "mailings":
                        parms.ReverseNames = GetMailingParties();
                        break;
                    default:
                        parms.ReverseNames = docType.ERecordReverseNames.NullSafeTrim().ToUpper();
                        break;
                }
            }

            // The window hands the parameters back, possibly edited; when Submit is false the user
            // cancelled and nothing is submitted or saved.
            parms = NavigationController.ShowERecordWindow(parms);

            if (parms.Submit == false) {
                return;
            }

            // Names and DocType come from the returned parameters, so edits made in the window are
            // what gets submitted; the case is saved again afterwards.
            ServiceLocator.ERecordManagementService.SubmitTaxDeed(SelectedCase, SelectedDocument, parms.DirectNames, parms.ReverseNames, parms.DocType, parms.DocumentTypeId);
            Save();
        }

        /// <summary>
        /// Returns one name by priority: the first "newowner" party, then the first "buyer", then
        /// the most recently added bidder, then the most recently added applicant, and an empty
        /// string if none match. Each loop returns on its first item, so it acts as a take-first.
        /// </summary>
        public string GetLastBidderBuyer()
        {
            long ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "newowner").Id;
            foreach (var item in SelectedCase.Parties.Where(t=>t.PartyTypeId == ptID))
            {
                return item.PartyName;
            }

            // With no "buyer" party type, ptID becomes 0 and the search goes on with that id
            // instead of stopping.
            ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "buyer")?.Id ?? 0;
            foreach (var item in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                return item.PartyName;
            }

            ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "bidder").Id;
            // Highest Id first picks the latest bidder: with bidders of Id 10 and 12 and no new
            // owner or buyer, bidder 12's name is returned.
            foreach (var item in SelectedCase.Parties.Where(t=>t.PartyTypeId == ptID).OrderByDescending(t=>t.Id))
            {
                return item.PartyName;
            }
            ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "applicant").Id;

            foreach (var item in SelectedCase.Parties.Where(t=>t.PartyTypeId == ptID).OrderByDescending(t => t.Id))
            {
                return item.PartyName;
            }

            return "";
        }

        /// <summary>
        /// Joins the names of all owner-type parties with newlines, in collection order; owners "A"
        /// and "B" give "A\nB", and no owners give an empty string.
        /// </summary>
        public string GetOwners()
        {
            long ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == "owner").Id;
            string owners = "";
            foreach (var item in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                if (!owners.IsEmpty())
                {
                    owners += "\n";
                }
                owners += item.PartyName;
            }
            return owners;
        }

        /// <summary>
        /// Same newline join, but it selects parties with a mailing flag, whatever their party
        /// type.
        /// </summary>
        public string GetMailingParties()
        {
            string mailings = "";
            foreach (var item in SelectedCase.Parties.Where(t => t.HasMailing))
            {
                if (!mailings.IsEmpty())
                {
                    mailings += "\n";
                }
                mailings += item.PartyName;
            }
            return mailings;
        }

        /// <summary>
        /// General form of GetOwners for any program-control value; both sides go through
        /// CompareValue before comparing.
        /// </summary>
        public string GetByPartyType(string pt)
        {
            long ptID = PartyTypes.FirstOrDefault(t => t.ProgramControl.CompareValue() == pt.CompareValue()).Id;
            string owners = "";
            foreach (var item in SelectedCase.Parties.Where(t => t.PartyTypeId == ptID))
            {
                if (!owners.IsEmpty())
                {
                    owners += "\n";
                }
                owners += item.PartyName;
            }
            return owners;
        }


        /// <summary>
        /// Read from settings on every access, with no caching here.
        /// </summary>
        public bool AllowERecord
        {
            get
            {
                return Setting.GetAllowERecord();
            }
        }

        public bool AllowDalvazaDocumentPull
        {
            get
            {
                return Setting.GetAllowDalvazaDocumentPull();
            }
        }


        public ICommand AddDalvazaImageCommand
        {
            get { return new DelegateCommand(AddDalvazaImage); }
        }

        /// <summary>
        /// Opens a prompt owned by the main window; the entered CFN or book/page reaches
        /// OnPromptClosedAddDalvazaImage.
        /// </summary>
        private void AddDalvazaImage()
        {


            DialogParameters parms = new DialogParameters();

            parms.Content = "Add Dalvaza Image - Enter CFN or Book/Page";
            parms.Closed = OnPromptClosedAddDalvazaImage;
            parms.Owner = System.Windows.Application.Current.MainWindow;
            parms.Theme = new Expression_DarkTheme();

            RadWindow.Prompt(parms);

        }


        private void OnPromptClosedAddDalvazaImage(object sender, WindowClosedEventArgs e)
        {
            // A cancelled or empty prompt does nothing. Otherwise the import is queued on the
            // timer so it runs on a later tick of the UI message loop, after this Closed handler
            // has returned.
            if (e.PromptResult != null && e.PromptResult != string.Empty)
            {
                _lookupDoc = e.PromptResult;
                _timerAction = ProcessDalvazaDocument;
                Timer.Start();
            }
        }

        /// <summary>
        /// Created lazily on first use and shared by every timed action; its Tick handler runs
        /// whatever _timerAction holds. Being a Windows Forms timer, it ticks on the UI thread.
        /// </summary>
        public Timer Timer
        {
            get
            {
                if (_timer == null)
                {
                    _timer = new Timer();
                    _timer.Interval = 500;
                    _timer.Tick += new EventHandler(TimerEvent);
                }
                return _timer;
            }
        }

        private void TimerEvent(object sender, EventArgs e)
        {
            // Stopping first makes each Start produce exactly one run of the queued action.
            Timer.Stop();
            _timerAction();
        }

        /// <summary>
        /// Runs the action on a BackgroundWorker thread.
        /// </summary>
        private void DispatchAction(Action action)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                    throw;
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The external program receives one argument, a temp-file path and the lookup text joined
        /// by '#'. On success it writes TIFF bytes to that path; on failure it may write a message
        /// to the path plus ".txt". The UI thread blocks until the program exits, and finally
        /// clears both busy flags on every path.
        /// </summary>
        private void ProcessDalvazaDocument()
        {
            try
            {
                string lookupString = _lookupDoc;

                ImageViewModel.IsBusy = true;

                // Pumps the dispatcher so the busy indicator can render before the blocking wait.
                DoEvents();

                // GetTempFileName creates an empty file; deleting it means that a file existing
                // after the run signals success.
                string paramFileName = System.IO.Path.GetTempFileName();

                if (System.IO.File.Exists(paramFileName))
                {
                    System.IO.File.Delete(paramFileName);
                }

                string AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                string TaxDeedLinkAppPath = @"DalvazaLink\TaxDeedLink.exe";

                // Quotes are stripped so the lookup cannot break the single quoted argument, and
                // trailing backslashes are trimmed because a backslash before the closing quote
                // would escape it. With lookup "12345\" and temp path C:\T\a.tmp the argument
                // becomes "C:\T\a.tmp#12345".
                string parameter = "\"" + paramFileName + "#" + lookupString.Replace("\"", string.Empty).TrimEnd('\\') + "\"";

                TraceLogging.LogInfo("ProcessDalvazaDocument: " + parameter);

                // The program is resolved under the folder of the executing assembly.
                System.Diagnostics.Process runProc = System.Diagnostics.Process.Start(AppPath + @"\" + TaxDeedLinkAppPath, parameter);
                runProc.WaitForExit();

                if (System.IO.File.Exists(paramFileName))
                {
                    byte[] bTiff = System.IO.File.ReadAllBytes(paramFileName);

                    if (bTiff != null)
                    {
                        // Passing true skips the type prompt, creates a "misc" document and
                        // selects it, which is what doc captures.
                        AddDocument(true);

                        Document doc = SelectedDocument;

                        doc.Description = "Title Document: " + lookupString;

                        // The multi-page TIFF is split into single pages, and each page becomes a
                        // new image saved with the cached settings-based properties.
                        List<byte[]> bImages = Tiff.ToSinglePages(bTiff);
                        foreach (byte[] bImage in bImages)
                        {
                            IImage i = doc.CreateNewImage();
                            i.SetImageBytes(bImage, GetSaveProps());

                        }

                        ServiceLocator.ImageManagementService.StampDocumentImage(
                            SelectedCase,
                            doc,
                            -1);

                        SelectedDocument = doc;
                    }
                }
                else
                {
                    // The failure text from the program is shown after the busy flags are cleared,
                    // so the indicator does not stay up behind the message box.
                    if (System.IO.File.Exists(paramFileName + ".txt"))
                    {
                        string sTxt = System.IO.File.ReadAllText(paramFileName + ".txt");
                        IsBusy = false;
                        ImageViewModel.IsBusy = false;
                        _messageBoxService.Show("Could not import Image:\n\n" + sTxt, "Import Failed");
                    }
                    else
                    {
                        _messageBoxService.Show("Dalvaza Communication Protocol Failed", "Import Failed");
                    }
                }

            }
            finally
            {
                IsBusy = false;
                ImageViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Synchronously invokes an empty delegate at Background priority. It returns only after
        /// the dispatcher has handled pending higher-priority work such as rendering.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Built from all settings on the first call and cached in _diProps, so later setting
        /// changes are not seen by this view model.
        /// </summary>
        public DocumentImageSaveProps GetSaveProps()
        {
            if (_diProps == null)
            {
                _diProps = new DocumentImageSaveProps(ServiceLocator.SettingService.GetAll());
            }

            return _diProps;

        }

        public ICommand AddDocumentCommand
        {
            get { return new DelegateCommand(AddDocument, CanBulkImport); }
        }

        private void AddDocument()
        {
            AddDocument(false);
        }

        /// <summary>
        /// With DontPrompt false, the type window is shown and a cancel (DocumentSet false) leaves
        /// the case unchanged. With DontPrompt true, the document always gets the misc type.
        /// </summary>
        private void AddDocument(bool DontPrompt)
        {
            // request the type of document

            SelectDocumentParms parms = new SelectDocumentParms();
            if (!DontPrompt)
            {
                parms = NavigationController.ShowSelectDocumentWindow(parms);
                if (parms.DocumentSet == false)
                {
                    return;
                }
            }

            Document doc = new Document();

            doc.CreateDate = DateTime.Now;
            doc.Description = "";

            if (!DontPrompt && parms.DocumentType != null && parms.DocumentType.Id > 0)
            {
                doc.DocumentTypeId = parms.DocumentType.Id;
                doc.Description = parms.DocumentType.Description;
            }
            else
            {
                // Also used when the window returned no type with a positive Id.
                doc.DocumentTypeId = Singleton.DocumentTypes.Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
            }

            // Sequence is the count plus one: a case with 3 documents gives the new one Sequence
            // 4.
            doc.Sequence = SelectedCase.Documents.Count + 1;

            SelectedCase.Documents.Add(doc);

            SelectedDocument = doc;

            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Document, this));
        }

        /// <summary>
        /// Picks the type by program control and copies its description; there is no prompt and no
        /// focus event, unlike the parameterless overload.
        /// </summary>
        public void AddDocument(string programcontrol)
        {

            Document doc = new Document();

            doc.CreateDate = DateTime.Now;
            doc.Description = "";

            DocumentType dt = Singleton.DocumentTypes.Where(t => t.ProgramControl.CompareValue() == programcontrol.CompareValue()).FirstOrDefault();

            doc.Description = dt.Description;
            doc.DocumentTypeId = dt.Id;

            doc.Sequence = SelectedCase.Documents.Count + 1;

            SelectedCase.Documents.Add(doc);

            SelectedDocument = doc;
        }

        /// <summary>
        /// The misc type id is looked up once and cached; this match is an exact string comparison,
        /// unlike the CompareValue lookups elsewhere.
        /// </summary>
        public long MiscDocId
        {
            get
            {
                if (!_miscDocID.HasValue)
                {
                    _miscDocID = Singleton.DocumentTypes.Where(t => t.ProgramControl == "misc").FirstOrDefault().Id;
                }
                return _miscDocID.Value;
            }
        }

        public bool CanNotEditDocumentDescription
        {
            get
            {
                return !CanEditDocumentDescription;
            }
        }

        /// <summary>
        /// The description is editable only when a document is selected and it has either no type
        /// or the misc type. A typed deed gives false, misc gives true, and no selection gives
        /// false.
        /// </summary>
        public bool CanEditDocumentDescription
        {
            get
            {
                if (SelectedDocument != null)
                {
                    if (SelectedDocument.DocumentTypeId.GetValueOrDefault() != 0)
                    {
                        return SelectedDocument.DocumentTypeId == MiscDocId;
                    }
                    else
                    {
                        return true;
                    }

                }
                return false;
            }
        }

        public ICommand ScanDocumentCommand
        {
            get { return new DelegateCommand(ScanDocument); }
        }

        private void ScanDocument()
        {
            // Scanning happens only with the Documents tab active and a document selected;
            // otherwise the command does nothing.
            if (TabIndex == (int)TabIndexEnum.Documents && (SelectedDocument != null))
            {
                ImageViewModel.Scan();
            }

        }

        public ICommand DeleteDocumentCommand
        {
            get { return new DelegateCommand(DeleteDocument, CanBulkImport); }
        }

        /// <summary>
        /// Asks for confirmation first. Deleting a document that has images requires the
        /// delete-images right, or else a successful override through the override window.
        /// </summary>
        private void DeleteDocument()
        {
            if (_messageBoxService.Show("Are you sure you want to delete: " + SelectedDocument.Description + "?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            if (SelectedDocument.DocumentImages.Count > 0 && !ServiceLocator.PermissionService.DoesHavePermission(RightConstants.COS_DeleteDocumentImages))
            {
                OverrideParams oParms = new OverrideParams();
                oParms.Permissions = RightConstants.COS_DeleteDocumentImages.ToString();
                oParms.Prompt = "Delete Document";
                oParms.CaseId = this.SelectedCase.Id;
                oParms.DocumentId = this.SelectedDocument.Id;
                NavigationController.ShowOverrideWindow(oParms);
                if (!oParms.OverrideSucceeded)
                {
                    return;
                }
            }

            SelectedCase.Documents.Remove(SelectedDocument);

            // Cleared first so it stays null when no documents remain; otherwise the last document
            // in collection order is selected. Sequence values of the remaining documents are not
            // renumbered.
            SelectedDocument = null;

            if (SelectedCase.Documents.Count > 0)
            {
                SelectedDocument = SelectedCase.Documents.ElementAt(SelectedCase.Documents.Count - 1);
            }

            this.GetEvent<ControlFocus>().Publish(ControlFocusAction.CreateControlFocus(ControlFocusEnum.Case_Document, this));
        }

        public ICommand ShowDocumentsCommand
        {
            get { return new DelegateCommand(ShowDocuments); }
        }

        /// <summary>
        /// After the window closes, DocumentsCanBeShown is set false and a change notification is
        /// raised for it.
        /// </summary>
        private void ShowDocuments()
        {
            DocumentParms parms = new DocumentParms();

            parms.CaseItem = SelectedCase;


            parms.SelectedDocument = SelectedDocument;
            NavigationController.ShowDocumentWindow(parms);
            _documentsCanBeShown = false;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentsCanBeShown"));
            }
        }

        public ICommand ShowDocumentsToLinkCheckRequestCommand
        {
            get { return new DelegateCommand(ShowDocumentsToLinkCheckRequest); }
        }

        /// <summary>
        /// New images are saved first so that they have the ids the link strings need.
        /// SetSelectedImages marks images from the current DocLinks, and the first document by
        /// Sequence (null counts as 0) with a marked image is preselected in the window.
        /// </summary>
        private void ShowDocumentsToLinkCheckRequest()
        {
            if (SelectedCase.Documents.Any(t => t.DocumentImages.Any(x => x.Id == 0)))
            {
                Save();
            }
            DocumentParms parms = new DocumentParms();

            parms.CaseItem = SelectedCase;
            parms.ShowSelected = true;
            parms.CanEditSelected = true;

            SelectedCase.SetSelectedImages(SelectedCaseCheckRequest.CheckRequest.DocLinks.NullSafeTrim());

            foreach (Document di in SelectedCase.Documents.OrderBy(t => t.Sequence ?? 0))
            {
                if (di.DocumentImages.Any(t => t.Selected))
                {
                    parms.SelectedDocument = di;
                    break;
                }
            }

            NavigationController.ShowDocumentWindow(parms);

            if (_messageBoxService.Show("Do you want to save these links?", "Confirm Save", MessageboxService.GenericMessageBoxButton.YesNo) == MessageboxService.GenericMessageBoxResult.No)
            {
                return;
            }

            // Links are rebuilt as caseId.documentId.imageSequence, comma separated: case 7,
            // document 15, with images 1 and 3 selected, gives "7.15.1,7.15.3". Documents are
            // visited in collection order.
            string links = "";

            foreach (Document di in SelectedCase.Documents)
            {
                foreach (DocumentImage i in di.DocumentImages.Where(t => t.Selected).OrderBy(x => x.ImageSequence))
                {
                    if (!links.IsEmpty())
                    {
                        links += ",";
                    }

                    links += SelectedCase.Id + "." + di.Id + "." + i.ImageSequence.GetValueOrDefault();
                }
            }

            // Old links that belong to other cases are kept and appended, so only this case's
            // links are replaced. Entries without exactly three dot-separated parts are dropped.
            string[] lnks = SelectedCaseCheckRequest.CheckRequest.DocLinks.NullSafeTrim().Split(',');

            foreach (string s in lnks)
            {
                string[] lnk = s.Split('.');
                if (lnk != null && lnk.Length == 3)
                {
                    if (lnk[0].NullSafeTrim() != SelectedCase.Id.ToString())
                    {
                        if (!links.IsEmpty())
                        {
                            links += ",";
                        }
                        links += s;
                    }
                }
            }

            SelectedCaseCheckRequest.CheckRequest.DocLinks = links;

            ServiceLocator.CheckRequestService.ModifyAndUpdateDBCopy(SelectedCaseCheckRequest.CheckRequest);

            
        }

        /// <summary>
        /// Setter for DocumentsCanBeShown that also raises its change notification.
        /// </summary>
        private void DocsCanBeShown(bool value)
        {
            _documentsCanBeShown = value;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentsCanBeShown"));
            }
        }
        public bool DocumentsCanBeShown
        {
            get
            {
                return _documentsCanBeShown;
            }
        }



        public ICommand ShowAccountingLinkCommand
        {
            get { return new DelegateCommand(ShowAccountingLinks, IsCaseCheckRequestSelected); }
        }

        private void ShowAccountingLinks()
        {
            // Requires a check request that has already been saved, that is, one with a non-zero
            // Id.
            if (SelectedCaseCheckRequest == null || SelectedCaseCheckRequest.CheckRequest == null || SelectedCaseCheckRequest.CheckRequest.Id == 0)
            {
                return;
            }

            AccountLinkParms parms = new AccountLinkParms();
            parms.CheckRequest = SelectedCaseCheckRequest.CheckRequest;
            NavigationController.ShowAccountingLinksWindow(parms);
        }
        public ICommand ShowSplitJoinDocsCommand
        {
            get { return new DelegateCommand(ShowSplitJoinDocs); }
        }

        /// <summary>
        /// Dirty images are saved first so the split/join window works on stored data. Afterwards
        /// the image viewer is rebound to the case, and its ImageCollection is reassigned only when
        /// _fixedImageScollIssue is true.
        /// </summary>
        private void ShowSplitJoinDocs()
        {
            if (SelectedCase.Documents.Any(t => t.DocumentImages.Any(x => x.IsImageDirty)))
            {
                Save();
            }

            SplitJoinDocsParms parms = new SplitJoinDocsParms();

            parms.CaseItem = SelectedCase;


            parms.SelectedDocument = SelectedDocument;


            NavigationController.ShowSplitJoinDocsWindow(parms);
            IsBusy = true;
            if (_fixedImageScollIssue)
            {
                ImageViewModel.ImageCollection = _selectedDocument;
            }
            ImageViewModel.Case = SelectedCase;
            IsBusy = false;
        }
        #endregion
    }
}
