/*
 * Backs a window that shows two documents of one case side by side in read-only image viewers and
 * moves selected pages between them or within one document. Setting Parms loads the case and the
 * left document and resets the right side, and each document setter pushes its document into the
 * matching viewer model. All four move commands funnel into MovePages, which reads the live
 * collections and current pages from the window's two viewer controls. Within one document pages
 * are shifted step by step by sequence number; across documents each page is added to the other
 * side and then deleted from its source.
 */
#region

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TaxDeed.Domain.Entities;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.WPF.ClientServices;
using TaxDeed.WPF.ImageViewer;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.Views;

#endregion

namespace TaxDeed.WPF.ViewModels
{
    public class SplitJoinDocsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Members

        private SplitJoinDocsParms _parms;

        private Case _caseItem;
        private Document _selectedDocument;
        private Document _selectedDocument2;
        private ImageViewModel _imageViewModel;
        private ImageViewModel _imageViewModel2;

        /// <summary>
        /// Set for the whole of a MovePages call, so a second move command arriving while DoEvents
        /// pumps the dispatcher returns at once; each early return clears it again.
        /// </summary>
        private bool _moving = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Members

        #region Properties

        /// <summary>
        /// CaseItem is set before the documents because the document getters fall back to the
        /// case's first document and the document change events are raised only once a case is
        /// present.
        /// </summary>
        public SplitJoinDocsParms Parms
        {
            get => _parms;
            set
            {
                _parms = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));

                CaseItem = _parms.CaseItem;
                SelectedDocument = _parms.SelectedDocument;
                // With no document given, a side shows the case's first document, as its getter offers it.
                SelectedDocument2 = null;
            }
        }

        public Case CaseItem
        {
            get => _caseItem;
            set
            {
                _caseItem = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseItem"));
            }
        }

        /// <summary>
        /// The getter falls back to the case's first document and caches it. The setter hands the
        /// getter's result, not the raw value, to the left viewer, so assigning null shows that
        /// first document.
        /// </summary>
        public Document SelectedDocument
        {
            get
            {
                if (_selectedDocument == null && CaseItem != null && CaseItem.Documents != null &&
                    CaseItem.Documents.Count > 0)
                    _selectedDocument = CaseItem.Documents.ElementAt(0);

                return _selectedDocument;
            }
            set
            {
                _selectedDocument = value;
                Singleton.SetRequiresRedactionOnDocument(_selectedDocument);

                // The change event is skipped while no case is loaded, though the viewer is still
                // updated below.
                if (PropertyChanged != null && CaseItem != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocument"));

                ImageViewModel.ImageCollection = SelectedDocument;
            }
        }

        /// <summary>
        /// Mirrors SelectedDocument for the right-hand viewer with its own cached fallback, so both
        /// sides start on the case's first document until one is changed.
        /// </summary>
        public Document SelectedDocument2
        {
            get
            {
                if (_selectedDocument2 == null && CaseItem != null && CaseItem.Documents != null &&
                    CaseItem.Documents.Count > 0)
                    _selectedDocument2 = CaseItem.Documents.ElementAt(0);

                return _selectedDocument2;
            }
            set
            {
                _selectedDocument2 = value;
                Singleton.SetRequiresRedactionOnDocument(_selectedDocument2);

                if (PropertyChanged != null && CaseItem != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocument2"));

                ImageViewModel2.ImageCollection = SelectedDocument2;
            }
        }

        /// <summary>
        /// Created on first read, and ReadOnly is forced to true on every read, so a model assigned
        /// through the setter is also made read-only when next read.
        /// </summary>
        public ImageViewModel ImageViewModel
        {
            get
            {
                if (_imageViewModel == null)
                    _imageViewModel = new ImageViewModel();
                _imageViewModel.ReadOnly = true;

                return _imageViewModel;
            }
            set
            {
                _imageViewModel = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ImageViewModel"));
            }
        }

        /// <summary>
        /// Same lazy creation and read-only forcing as ImageViewModel, for the right-hand viewer.
        /// </summary>
        public ImageViewModel ImageViewModel2
        {
            get
            {
                if (_imageViewModel2 == null)
                    _imageViewModel2 = new ImageViewModel();
                _imageViewModel2.ReadOnly = true;

                return _imageViewModel2;
            }
            set
            {
                _imageViewModel2 = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ImageViewModel2"));
            }
        }

        #endregion Properties

        #region Commands

        #region CancelCommand

        /// <summary>
        /// Each read builds a fresh DelegateCommand; the command holds no state of its own.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        private void Cancel()
        {
            // Only closes the window; no document state is changed here.
            NavigationController.CloseSplitJoinDocsWindow();
        }

        #endregion CancelCommand

        #region MovePageRightBehindCommand

        /// <summary>
        /// The four move commands differ only in the flags passed to MovePages: moveRight makes the
        /// left viewer the source, and behind picks which side of the target page the moved pages
        /// land on.
        /// </summary>
        public ICommand MovePageRightBehindCommand
        {
            get { return new DelegateCommand(MovePageRightBehind); }
        }

        private void MovePageRightBehind()
        {
            MovePages(true, true);
        }

        #endregion MovePageRightBehindCommand

        #region MovePageLeftBehindCommand

        public ICommand MovePageLeftBehindCommand
        {
            get { return new DelegateCommand(MovePageLeftBehind); }
        }

        private void MovePageLeftBehind()
        {
            MovePages(false, true);
        }

        #endregion MovePageLeftBehindCommand

        #region MovePageRightInFrontCommand

        public ICommand MovePageRightInFrontCommand
        {
            get { return new DelegateCommand(MovePageRightInFront); }
        }

        private void MovePageRightInFront()
        {
            MovePages(true, false);
        }

        #endregion MovePageRightInFrontCommand

        #region MovePageLeftInFrontCommand

        public ICommand MovePageLeftInFrontCommand
        {
            get { return new DelegateCommand(MovePageLeftInFront); }
        }

        private void MovePageLeftInFront()
        {
            MovePages(false, false);
        }

        #endregion MovePageLeftInFrontCommand

        /// <summary>
        /// Moves the pages selected as thumbnails in the source viewer next to the other viewer's
        /// current page. Validation failures show a message and clear _moving themselves, since the
        /// try/finally that otherwise clears it starts later.
        /// </summary>
        private void MovePages(bool moveRight, bool behind)
        {
            if (_moving) 
                return;

            _moving = true; 
            IImages leftImageCollection = View.imgLeft.VM.ImageCollection;
            IImages rightImageCollection = View.imgRight.VM.ImageCollection;

            if (leftImageCollection == null || rightImageCollection == null)
            {
                _messageBoxService.Show("Please select a page on the left and right", "Page Not Selected",
                                        MessageboxService.GenericMessageBoxButton.Ok, SplitJoinDocsWindow.GetInstance());
                _moving = false;
                return;
            }

            IImage leftImage = View.imgLeft.VM.CurrentImage;
            IImage rightImage = View.imgRight.VM.CurrentImage;

            // Moving between documents needs only the source side's current page; the target's
            // current page may be null.
            if (moveRight && leftImage == null)
            {
                _messageBoxService.Show("Please select a page on the left", "Page Not Selected",
                                        MessageboxService.GenericMessageBoxButton.Ok, SplitJoinDocsWindow.GetInstance());
                _moving = false;
                return;
            }

            if (!moveRight && rightImage == null)
            {
                _messageBoxService.Show("Please select a page on the right", "Page Not Selected",
                                        MessageboxService.GenericMessageBoxButton.Ok, SplitJoinDocsWindow.GetInstance());
                _moving = false;
                return;
            }

            // Catches the same page chosen on both sides of one document; both null cannot reach
            // here, because the source side was checked above.
            if (leftImage == rightImage)
            {
                _messageBoxService.Show("Please select a different page on the left and right", "Pages are the Same",
                                        MessageboxService.GenericMessageBoxButton.Ok, SplitJoinDocsWindow.GetInstance());
                _moving = false; 
                return;
            }
            
            // Within one document both pages are needed, because the move is measured against the
            // other side's current sequence number.
            if (leftImageCollection == rightImageCollection && (leftImage == null || rightImage == null))
            {
                _messageBoxService.Show("Please select a page on the left and right", "Page Not Selected",
                                        MessageboxService.GenericMessageBoxButton.Ok, SplitJoinDocsWindow.GetInstance());
                _moving = false;
                return;
            }

            var leftWasPdf = false;
            var rightWasPdf = false;
            // A viewer in Original mode is switched to Normal for the move, and is switched back
            // afterward only if its collection still has original images.
            if (View.imgLeft.VM.ImageType == ImageType.Original)
            {
                View.imgLeft.VM.ImageType = ImageType.Normal;
                leftWasPdf = true;
            }
            if (View.imgRight.VM.ImageType == ImageType.Original)
            {
                View.imgRight.VM.ImageType = ImageType.Normal;
                rightWasPdf = true;
            }

            var leftSequence = 0;
            var rightSequence = 0;

            //same document
            if (leftImageCollection == rightImageCollection)
            {
                // Sequence numbers are repaired before being read, since the loops below compare
                // them and a missing sequence reads as 0.
                leftImageCollection.CheckandFixSequenceNumbers();
                leftSequence = leftImage.ImageSequence.GetValueOrDefault();
                rightSequence = rightImage.ImageSequence.GetValueOrDefault();
            }

            // The busy flag and disabled window are set before the work, and DoEvents lets the
            // dispatcher render them before the synchronous moves occupy the UI thread.
            IsBusy = true;
            View.IsEnabled = false;
            DoEvents();
            try
            {
                //SAME document
                if (leftImageCollection == rightImageCollection)
                {
                    // Left page earlier than right page: pages from the left move up toward the
                    // right page's sequence, and pages from the right move down toward the left
                    // page's. The else branch handles the mirror case.
                    if (leftSequence < rightSequence)
                    {
                        if (moveRight)
                        {
                            var leftImages = View.imgLeft.VM.SelectedThumbnails.ToList();
                            // The target sequence is captured once, so it stays fixed while the
                            // moved pages shift the pages around it.
                            var rightSequenceFixed = View.imgRight.VM.CurrentImage.ImageSequence.GetValueOrDefault();

                            foreach (IImage image in leftImages)
                            {
                                // If each MoveUp raises the sequence by one, then with the target
                                // at 5 and a page at 2, behind stops when the page reaches 5, and
                                // in front stops at 4, one before the target.
                                while (image.ImageSequence.GetValueOrDefault() + (behind ? 0 : 1) < rightSequenceFixed)
                                {
                                    leftImageCollection.MoveUp(image);
                                }
                            }
                        }
                        else
                        {
                            var rightImages = View.imgRight.VM.SelectedThumbnails.ToList();
                            // Pages moving down are taken in reverse selection order and pages
                            // moving up in selection order; the processing order decides how they
                            // end up ordered next to the target.
                            rightImages.Reverse();

                            var leftSequenceFixed = View.imgLeft.VM.CurrentImage.ImageSequence.GetValueOrDefault();
                            foreach (IImage image in rightImages)
                            {
                                // If each MoveDown lowers the sequence by one, then with the
                                // target at 3 and a page at 7, behind stops at 4 (4 - 1 is no
                                // longer above 3), and in front stops at 3.
                                while (image.ImageSequence.GetValueOrDefault() + (behind ? -1 : 0) > leftSequenceFixed)
                                {
                                    rightImageCollection.MoveDown(image);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (moveRight)
                        {
                            var leftImages = View.imgLeft.VM.SelectedThumbnails.ToList();
                            leftImages.Reverse();
                            
                            var rightSequenceFixed = View.imgRight.VM.CurrentImage.ImageSequence.GetValueOrDefault();
                            foreach (IImage image in leftImages)
                            {
                                while (image.ImageSequence.GetValueOrDefault() + (behind ? -1 : 0) > rightSequenceFixed)
                                {
                                    leftImageCollection.MoveDown(image);
                                }
                            }
                        }
                        else
                        {
                            var rightImages = View.imgRight.VM.SelectedThumbnails.ToList();

                            var leftSequenceFixed = View.imgLeft.VM.CurrentImage.ImageSequence.GetValueOrDefault();
                            foreach (IImage image in rightImages)
                            {
                                while (image.ImageSequence.GetValueOrDefault() + (behind ? 0 : 1) < leftSequenceFixed)
                                {
                                    rightImageCollection.MoveUp(image);
                                }
                            }
                        }
                    }

                    // Both viewers show the same collection, so both are refreshed after its order
                    // changed.
                    View.imgLeft.VM.UpdateImageCollection();
                    View.imgLeft.VM.UpdateImage();
                    View.imgRight.VM.UpdateImageCollection();
                    View.imgRight.VM.UpdateImage();
                }
                //DIFFERENT document
                else
                {
                    // Between documents a move is an add to the target viewer followed by a delete
                    // from the source, one page at a time.
                    IImage oppositeImage = null;
                    if (moveRight)
                    {
                        var images = View.imgLeft.VM.SelectedThumbnails.ToList();
                        images.Reverse();

                        foreach (IImage image in images)
                        {
                            // The opposite image is looked up in the source collection before the
                            // page is deleted from it, and is passed along with the page.
                            oppositeImage = leftImageCollection.GetOppositeImage(image);
                            View.imgRight.VM.AddImage(image, oppositeImage, behind);
                            // DeleteImage is given no page, so the page is first made current in
                            // the source viewer.
                            View.imgLeft.VM.CurrentImage = image;
                            View.imgLeft.VM.DeleteImage(false);
                        }
                    }
                    else
                    {
                        var images = View.imgRight.VM.SelectedThumbnails.ToList();
                        images.Reverse();

                        foreach (IImage image in images)
                        {
                            oppositeImage = rightImageCollection.GetOppositeImage(image);
                            View.imgLeft.VM.AddImage(image, oppositeImage, behind);
                            View.imgRight.VM.CurrentImage = image;
                            View.imgRight.VM.DeleteImage(false);
                        }
                    }
                }

                // Original mode is restored only when the move completes; an exception skips this,
                // but the finally block still runs.
                if (leftWasPdf && leftImageCollection.OriginalImages.Count() > 0)
                {
                    View.imgLeft.VM.ImageType = ImageType.Original;
                }
                if (rightWasPdf && rightImageCollection.OriginalImages.Count() > 0)
                {
                    View.imgRight.VM.ImageType = ImageType.Original;
                }
            }
            finally
            {
                // Runs on every path that reached the try, so the window is re-enabled and the
                // guard cleared even when a move throws.
                IsBusy = false;
                _moving = false;
                View.IsEnabled = true; 
            }
        }

        #region Helper Properties

        /// <summary>
        /// Looked up on every access; MovePages relies on the window instance existing while a
        /// command runs.
        /// </summary>
        private SplitJoinDocsWindow View
        {
            get { return SplitJoinDocsWindow.GetInstance(); }
        }

        #endregion

        #endregion Commands

        #region Busy Cursor

        //IsBusy
        private bool _isBusy = false;
        /// <summary>
        /// Raises its change event on every set, even when unchanged, so a bound busy cursor
        /// follows each toggle in MovePages.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        /// <summary>
        /// Invoke at Background priority blocks until the dispatcher has processed all work queued
        /// at higher priority, rendering included, then runs the empty delegate.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        #endregion Busy Cursor

        #region Constructors

        /// <summary>
        /// Empty; the window's state arrives afterward through Parms.
        /// </summary>
        public SplitJoinDocsViewModel()
        {
        }

        #endregion Constructors
    }
}
