/*
 * Backs a document image viewer. It holds one image collection, shows the subset that matches the
 * current image type (normal or original), and tracks a 1-based page that matches each image's
 * ImageSequence. Navigation and editing commands change the collection or `_page` and then call
 * UpdateImage. UpdateImage finds the page's image, loads its bytes through the image management
 * service, raises change notifications and publishes an UpdateImage action. Work that needs the
 * on-screen control, such as zoom, rotation, scanning, OCR and annotation, is only requested: an
 * ImageViewAction carrying this instance is published, and results come back through the Complete*
 * methods, which ignore calls meant for another instance. Changes to the images are gated by the
 * permission service, with an override prompt where a right is missing. Exports build a PDF or a
 * multi-page TIFF for the current image type and write it to a chosen file or a temp file.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Events;
using TaxDeed.WPF.Utility;
using TaxDeed.WPF.ViewModels;
using Telerik.Windows.Controls;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Logging;
using System.Collections.Generic;
using TaxDeed.WPF.ClientServices;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Imaging;
using TaxDeed.Infrastructure.CrossCutting.Utilities.ImageManipulation;
using TaxDeed.Infrastructure.CrossCutting.Utilities.PDFToTif;
using TaxDeed.Infrastructure.CrossCutting.Utilities.EMail;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using ViewModelBase = TaxDeed.WPF.Utility.ViewModelBase;
using DelegateCommand = TaxDeed.WPF.Utility.DelegateCommand;


namespace TaxDeed.WPF.ImageViewer
{

    /// <summary>
    /// Holds the viewer's shared state: the collection, the filtered page list, the current page
    /// and the current image bytes. Most methods change one of these and then run UpdateImage,
    /// which rebuilds the rest in a fixed order.
    /// </summary>
    public class ImageViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private bool _isBusy = false;
        private bool _showSelected = false;

        private bool _canEditSelected;
        /// <summary>
        /// Chooses which images of the collection are listed and paged. Changing it through the
        /// ImageType setter rebuilds the filtered list and reloads the page.
        /// </summary>
        private ImageType _imageType;
        /// <summary>
        /// The filtered page list for `_imageType`. The getter builds it lazily and
        /// UpdateImageCollection replaces it. It stays null while no collection is set.
        /// </summary>
        private ObservableCollection<IImage> _currentImageTypeCollectionImages;
        private Case _case;
        /// <summary>
        /// Assigning through the ImageCollection property also resets the page to 1 and reloads the
        /// view.
        /// </summary>
        private IImages _imageCollection;
        /// <summary>
        /// A 1-based page number, compared against ImageSequence in the filtered list. Navigation
        /// keeps it between 1 and the list count, but ChangePage and the setters do not check the
        /// range.
        /// </summary>
        private int _page = 1;
        /// <summary>
        /// Guards SelectedThumbnail against re-entry. UpdateImage sets CurrentImage, and
        /// CurrentImage writes the selected thumbnail back.
        /// </summary>
        private bool _settingThumb;
        private IImage _selectedThumbnail;
        private IImage _currentImage;
        private bool _hasOriginalImage;
        private byte[] _imageSource;
        /// <summary>
        /// Built once by GetSaveProps from the settings service and then reused for every byte
        /// write in this instance.
        /// </summary>
        private DocumentImageSaveProps _diProps;
        private string _pageInfo = "";
        private Visibility _optionsVisible = Visibility.Collapsed;
        private bool _reorderMode = false;
        private bool _isReadOnly = false;
        private bool _showPrintExportCog = false;
        /// <summary>
        /// Chooses the source GetImportFile reads from: a file dialog, or one of three scan
        /// actions.
        /// </summary>
        private ScanType _scanType;
        /// <summary>
        /// Remembers which edit the user picked (append, insert, replace one page, replace all).
        /// Scanned bytes arrive later through CompleteScan, and ModifyImage reads this field to
        /// know what to do with them.
        /// </summary>
        private ModifyImageAction _modifyImageAction;
        /// <summary>
        /// -1 means no rotation is pending. SaveRotateVisibility shows the save button only for
        /// values above zero when the viewer is not read-only.
        /// </summary>
        private int _rotated = -1;
        /// <summary>
        /// Toggled by ChangeAnnotateMode and cleared by CancelAnnotateMode, BurnIn and any page
        /// reload. It drives the AnnotateMode strings and hides the send-to-redaction option.
        /// </summary>
        private bool _annotateMode = false;
        /// <summary>
        /// Filled on first read of SignatureFiles and kept for the life of the instance.
        /// </summary>
        private List<string> _signatureFiles = null;
        private bool _thumbnailsVisible;


        /// <summary>
        /// The setters below raise this event directly, naming each dependent property by string.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// In design mode the constructor creates no collection and subscribes to nothing, so
        /// SelectedThumbnails stays null in the designer.
        /// </summary>
        public ImageViewModel()
        {
            if (!NavigationController.IsInDesignMode)
            {
                SelectedThumbnails = new ObservableCollection<IImage>();
                SubScribeToEvents();
            }
        }
        /// <summary>
        /// Subscribes to nothing. Replies from the view come in as direct calls to methods such as
        /// CompleteScan.
        /// </summary>
        private void SubScribeToEvents()
        {
        }
        public override void UnSubscribeToEvents()
        {
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, and Background priority is below Render. Queuing an
        /// empty delegate therefore lets pending layout and rendering run first, so the busy
        /// indicator shows before long synchronous work starts.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
        }

        /// <summary>
        /// Besides the binding notification, each set publishes ShowBusy with the new value, even
        /// when the value has not changed. Callers set it to false in finally blocks, so nested
        /// busy sections end at the first inner exit.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsBusy"));

                if (_isBusy)
                    this.GetEvent<ShowBusy>().Publish(true);
                else
                    this.GetEvent<ShowBusy>().Publish(false);

            }
        }

        public bool ShowSelected
        {
            get { return _showSelected; }
            set
            {
                _showSelected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowSelected"));
            }
        }

        public bool CanEditSelected
        {
            get { return _canEditSelected; }
            set
            {
                _canEditSelected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanEditSelected"));
            }
        }

        /// <summary>
        /// Only stores and notifies. Callers that need the image reloaded use ChangePage or the
        /// navigation commands, which call UpdateImage.
        /// </summary>
        public int Page
        {
            get { return _page; }
            set
            {
                _page = value;
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Page"));
            }
        }

        // ************** These are the Document Images ********************

        public ImageType ImageType
        {
            get { return _imageType; }
            set
            {
                // The collection and image are rebuilt even when the same type is set again.
                _imageType = value;
                // The filtered list must be rebuilt before UpdateImage, because UpdateImage looks
                // the page up in that list. The page number is kept, so switching type stays on
                // the same sequence if the other set has it.
                UpdateImageCollection();
                UpdateImage();
                UpdateImageProps();
                // Writes the field rather than the SelectedThumbnail property, so the thumbnail
                // setter does not reload the page a second time.
                _selectedThumbnail = _currentImage;
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedThumbnail"));
                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScrollThumbnailIntoView, this));
            }
        }

        /// <summary>
        /// Each read of a command property creates a new DelegateCommand around the method.
        /// </summary>
        public ICommand ShowNormalImageTypeCommand { get { return new DelegateCommand(ShowNormalImageType); } }
        public void ShowNormalImageType()
        {
            ImageType = ImageType.Normal;
        }

        /// <summary>
        /// Hidden while normal images are already shown.
        /// </summary>
        public bool ShowNormalImageTypeVisible { get { return ImageType == ImageType.Normal ? false : true; } }

        public ICommand ShowOriginalImageTypeCommand { get { return new DelegateCommand(ShowOriginalImageType); } }
        /// <summary>
        /// A user without ViewOriginalImages gets the override window. The result is read from op
        /// as soon as the call returns, and a failed override leaves the image type unchanged.
        /// </summary>
        private void ShowOriginalImageType()
        {
            if (!ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission(RightConstants.ViewOriginalImages))
            {
                OverrideParams op = new OverrideParams();
                op.Permissions = RightConstants.ViewOriginalImages.ToString();
                op.Prompt = "View Original Images";
                NavigationController.ShowOverrideWindow(op);
                if (!op.OverrideSucceeded)
                    return;
            }
            ImageType = ImageType.Original;

        }
        /// <summary>
        /// Shown only when originals are not already on screen and the current page has an original
        /// image.
        /// </summary>
        public bool ShowOriginalImageTypeVisible { get { return ImageType == ImageType.Original || !HasOriginalImage ? false : true; } }

        public Visibility NormalImage { get { return ImageType != ImageType.Normal ? Visibility.Collapsed : Visibility.Visible; } }
        public Visibility OriginalImage { get { return ImageType != ImageType.Original ? Visibility.Collapsed : Visibility.Visible; } }

        public ICommand RestoreOriginalCommand { get { return new DelegateCommand(RestoreOriginal); } }
        /// <summary>
        /// Needs RestoreOriginalImages or a successful override. It then restores the current page
        /// from its original image and reloads.
        /// </summary>
        private void RestoreOriginal()
        {
            if (!ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission(RightConstants.RestoreOriginalImages))
            {
                OverrideParams op = new OverrideParams();
                op.Permissions = RightConstants.RestoreOriginalImages.ToString();
                op.Prompt = "Restore Original Images";
                NavigationController.ShowOverrideWindow(op);
                if (!op.OverrideSucceeded)
                    return;
            }
            // Looks up the original image for the current page. A null ImageSequence counts as 0,
            // which never matches a page of 1 or more.
            IImage img = ImageCollection.OriginalImages.FirstOrDefault(t => t.ImageSequence.GetValueOrDefault() == Page);
            // Called only for its effect on img; the return value is not used. This makes sure the
            // original's bytes are loaded before the collection restores from them.
            if (img.TempImageBytes == null)
                ServiceAgent.ServiceLocator.ImageManagementService.GetImage(img);
            // The restore receives the shared save properties, so the restored bytes are written
            // with the same settings as any other edit.
            ImageCollection.RestoreOriginalImage(Page, GetSaveProps());
            UpdateImage();
        }

        public ICommand RestoreAllOriginalImagesCommand { get { return new DelegateCommand(RestoreAllOriginalImages); } }
        /// <summary>
        /// Same permission gate as a single restore, but it first loads bytes for every original
        /// not yet loaded, and then restores all pages at once.
        /// </summary>
        private void RestoreAllOriginalImages()
        {
            if (!ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission(RightConstants.RestoreOriginalImages))
            {
                OverrideParams op = new OverrideParams();
                op.Permissions = RightConstants.RestoreOriginalImages.ToString();
                op.Prompt = "Restore Original Images";
                NavigationController.ShowOverrideWindow(op);
                if (!op.OverrideSucceeded)
                    return;
            }
            // The Where filter skips originals whose bytes are already in memory, so no image is
            // fetched twice.
            foreach (IImage img in ImageCollection.OriginalImages.Where(img => img.TempImageBytes == null))
                ServiceAgent.ServiceLocator.ImageManagementService.GetImage(img);
            ImageCollection.RestoreAllOriginalImages(GetSaveProps());
            UpdateImage();
        }

        public ObservableCollection<IImage> CurrentImageTypeCollectionImages
        {
            get
            {
                // While `_imageCollection` is null the getter returns null. Callers check
                // ImageCollection first before they count the list.
                if (_currentImageTypeCollectionImages == null && _imageCollection != null)
                    _currentImageTypeCollectionImages = new ObservableCollection<IImage>(ImageCollection?.GetImageSet(ImageType));
                return _currentImageTypeCollectionImages;
            }
            set
            {
                _currentImageTypeCollectionImages = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentImageTypeCollectionImages"));
            }
        }
        /// <summary>
        /// Replaces the cached list from GetImageSet for the current type and raises one
        /// notification. It does not touch `_page` or the current image; callers follow it with
        /// UpdateImage or a navigation call.
        /// </summary>
        public void UpdateImageCollection()
        {
            if (_imageCollection == null)
                return;
            _currentImageTypeCollectionImages = new ObservableCollection<IImage>(ImageCollection?.GetImageSet(ImageType));
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentImageTypeCollectionImages"));
        }

        public Case Case
        {
            get { return _case; }
            set
            {
                _case = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Case"));
            }
        }
        /// <summary>
        /// Assigning a collection, including the document returned by stamping, always returns the
        /// viewer to page 1, hides the options panel and reloads. For example, stamping while on
        /// page 4 ends on page 1 unless the caller changes `_page` afterwards.
        /// </summary>
        public IImages ImageCollection
        {
            get { return _imageCollection; }
            set
            {
                // The page is reset before UpdateImage runs, so the first lookup is for sequence 1
                // of the new collection.
                _imageCollection = value; _page = 1;
                OptionsVisible = Visibility.Collapsed;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageCollection"));
                UpdateImageCollection();
                UpdateImage();
            }
        }


        /// <summary>
        /// Selecting a thumbnail with a different sequence moves to that page. For example, on page
        /// 2, picking the image with sequence 5 sets `_page` to 5 and reloads. CurrentImage then
        /// points `_selectedThumbnail` at that same page-5 image.
        /// </summary>
        public IImage SelectedThumbnail
        {
            get { return _selectedThumbnail; }
            set
            {
                _selectedThumbnail = value;
                // While `_settingThumb` is set, the write-back from UpdateImage only stores the
                // value, and no second reload starts.
                if (value != null && !_settingThumb)
                {
                    // A thumbnail already on the current page causes no reload; only the
                    // notifications below fire.
                    if (_page != value.ImageSequence.GetValueOrDefault())
                    {
                        // The try/finally clears the guard even if loading the image throws, so
                        // later selections still work.
                        _settingThumb = true;
                        try
                        {
                            _page = value.ImageSequence.GetValueOrDefault();
                            UpdateImage();
                        }
                        finally
                        {
                            _settingThumb = false;
                        }
                    }
                }
                // The scroll request is published only when a PropertyChanged handler is attached.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedThumbnail"));
                    this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScrollThumbnailIntoView, this));
                }
            }
        }
        /// <summary>
        /// The thumbnail multi-selection, created in the constructor outside design mode.
        /// </summary>
        public ObservableCollection<IImage> SelectedThumbnails { get; set; }

        /// <summary>
        /// HasOriginalImage is computed from Page rather than from the sequence of the assigned
        /// image. Callers therefore set `_page` before they assign CurrentImage, as UpdateImage
        /// does.
        /// </summary>
        public IImage CurrentImage
        {
            get { return _currentImage; }
            set
            {
                _currentImage = value;
                // With no collection, HasOriginalImage becomes false.
                HasOriginalImage = _imageCollection?.HasOriginalImage(Page) ?? false;
                UpdateImageProps();
                // Writes the field directly so the thumbnail setter's page-change logic does not
                // run again.
                _selectedThumbnail = _currentImage;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedThumbnail"));
                }
                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScrollThumbnailIntoView, this));
            }
        }

        /// <summary>
        /// Raises a change for every name bound to the current image or image type. A new property
        /// that depends on either one needs its name added here to refresh.
        /// </summary>
        private void UpdateImageProps()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentImage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HideFromWeb"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageTypeText"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageTypeNotOriginal"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageTypeNormal"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageTypeOriginal"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowNormalImageTypeVisible"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowOriginalImageTypeVisible"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanRestoreOriginalImage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ViewingOrigorCanRestoreOrig"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("OriginalImage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NormalImage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotReadOnlyAndNormalImage"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageCollection"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentImageTypeCollectionImages"));
            }
        }

        /// <summary>
        /// Shown when a restore is possible or when originals are being viewed.
        /// </summary>
        public Visibility ViewingOrigorCanRestoreOrig { get { return (CanRestoreOriginalImage == Visibility.Visible || ImageType == ImageType.Original) ? Visibility.Visible : Visibility.Collapsed; } }


        /// <summary>
        /// Visible only on the normal view of a page that has an original. The original view never
        /// offers a restore.
        /// </summary>
        public Visibility CanRestoreOriginalImage
        {
            get
            {
                if (HasOriginalImage && ImageType == ImageType.Normal)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The setter also notifies the visibility properties computed from this flag.
        /// </summary>
        public bool HasOriginalImage
        {
            get { return _hasOriginalImage; }
            set
            {
                _hasOriginalImage = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CurrentImageHasOriginalImage"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowOriginalImageTypeVisible"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("CanRestoreOriginalImage"));
                }
            }
        }

        /// <summary>
        /// Holds the bytes the view displays. UpdateImage, LoadOrigImageForAnnotations and
        /// ClearAnnotations write it. It is null when there is no page or when the service returned
        /// nothing.
        /// </summary>
        public byte[] ImageSource
        {
            get { return _imageSource; }
        }

        /// <summary>
        /// No range check. A page with no matching sequence leaves CurrentImage null, and the view
        /// shows no bytes.
        /// </summary>
        public void ChangePage(int page)
        {
            _page = page;
            UpdateImage();
        }

        /// <summary>
        /// The finally block runs on every exit, including the empty and not-found returns. So
        /// ImageSource is always notified, the UpdateImage action is always published, busy always
        /// ends and CheckHash always runs. For example, with 3 images and `_page` = 2, PageInfo
        /// becomes "2 of 3" and the image with sequence 2 is loaded.
        /// </summary>
        public void UpdateImage()
        {
            try
            {
                TraceLogging.LogInfo("UpdateImage - Start");
                IsBusy = true;

                // The old bytes are cleared first, so an early return leaves nothing from the
                // previous page on screen.
                _imageSource = null;
                Rotated = -1;
                // Leaving annotate mode publishes ClearAnnotations for the page still shown. Any
                // bytes ClearAnnotations loads into `_imageSource` are replaced further down.
                if (_annotateMode)
                    CancelAnnotateMode();

                // The null check comes first because the list getter returns null when there is no
                // collection.
                if (_imageCollection == null || CurrentImageTypeCollectionImages.Count() == 0)
                {
                    PageInfo = "0 of 0";
                    CurrentImage = null;
                    return;
                }

                // For example, page 3 of a 5-image list shows "3 of 5".
                PageInfo = _page + " of " + CurrentImageTypeCollectionImages.Count();
                // The lookup is by ImageSequence, not by list position. If sequences have gaps, a
                // page in range can still find no image.
                CurrentImage = CurrentImageTypeCollectionImages.Where(t => t.ImageSequence == _page).FirstOrDefault();

                // No image for the page: the bytes stay null, and the finally block still notifies
                // the view.
                if (CurrentImage== null)
                    return;

                TraceLogging.LogInfo("UpdateImage - " + CurrentImage.ToString()); 

                _imageSource = ServiceAgent.ServiceLocator.ImageManagementService.GetImage(CurrentImage);

                if (_imageSource == null)
                {
                    TraceLogging.LogInfo("UpdateImage - byte count=null");
                    return;
                }
                else
                {
                    TraceLogging.LogInfo("UpdateImage - byte count=" + _imageSource.Length); 
                }

            }
            finally
            {
                // Raised even when `_imageSource` stayed null, so the view clears its display.
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ImageSource"));

                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.UpdateImage, this));
                IsBusy = false;
                TraceLogging.LogInfo("UpdateImage - End");

                // Runs after IsBusy is cleared, so any integrity message box appears without the
                // busy overlay.
                CheckHash();
            }
        }

        /// <summary>
        /// Only runs when the CheckImageIntegrity setting is on, and only for DocumentImage
        /// instances. Missing bytes are reported before the hash is compared. Because it runs on
        /// every page load, the message repeats each time a bad page is shown.
        /// </summary>
        private void CheckHash()
        {
            if (!Singleton.Setting.CheckImageIntegrity)
                return;

            // Other IImage types, and a null current image, pass both checks without a message.
            DocumentImage dcImg = CurrentImage as DocumentImage;
            if (dcImg != null && dcImg.TempImageBytes == null)
            {
                TraceLogging.LogInfo(String.Format("Image not found: {0} {1} DocumentImageID={2}", Case?.CaseNumber, (ImageCollection as Document)?.Description, dcImg.Id));
                _messageBoxService.Show("Image not found.", "Image Missing");
                return;
            }

            // Reached only when the bytes are present. Each failure is written to the trace log
            // with the case number, the document description and the image id.
            if (dcImg != null && !dcImg.IsImageValidAgainstHash())
            {
                TraceLogging.LogInfo(String.Format("Image does not match Integrity checks: {0} {1} DocumentImageID={2}", Case?.CaseNumber, (ImageCollection as Document)?.Description, dcImg.Id));
                _messageBoxService.Show("Image does not match Integrity checks.", "Image Integrity Check");
                return;
            }
        }

        #region Original Image Stuff

        /// <summary>
        /// Swaps the original image's bytes into `_imageSource` for annotation. It returns false
        /// when there is no image, when originals are already shown, or when the page has no
        /// original. It raises no change notification, so the caller decides how the new bytes are
        /// used.
        /// </summary>
        public bool LoadOrigImageForAnnotations()
        {
            if (CurrentImage == null || ImageType == ImageType.Original)
                return false;

            // The image type is compared as a trimmed lower-case string against the enum name. The
            // search covers every image in the collection, not only the filtered list.
            IImage curOrigimg = ImageCollection.Images.FirstOrDefault(t => (t.ImageType.NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower() && t.ImageSequence.GetValueOrDefault() == this.CurrentImage.ImageSequence.GetValueOrDefault()));
            if (curOrigimg == null || curOrigimg.ImageSequence.GetValueOrDefault() != CurrentImage.ImageSequence.GetValueOrDefault())
                return false;

            // ClearAnnotations later puts the current image's bytes back when the page has an
            // original.
            _imageSource = ServiceAgent.ServiceLocator.ImageManagementService.GetImage(curOrigimg);

            return true;

        }

        #endregion
        #region PageInfo Stuff

        /// <summary>
        /// Text such as "2 of 7", set only by UpdateImage.
        /// </summary>
        public string PageInfo
        {
            get { return _pageInfo; }
            set
            {
                _pageInfo = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PageInfo"));
            }
        }

        /// <summary>
        /// Enabled only while a later page exists. For example, with 3 images, page 3 disables it.
        /// </summary>
        public ICommand NextPageCommand { get { return new DelegateCommand(NextPage, NextPageCanExecute); } }
        private void NextPage()
        {
            // Repeats the CanExecute test, because the method can run without the command's check.
            if (ImageCollection == null || CurrentImageTypeCollectionImages.Count() <= _page)
                return;
            _page++;
            UpdateImage();
        }
        public bool NextPageCanExecute()
        {
            if (ImageCollection == null)
                return false;
            return CurrentImageTypeCollectionImages.Count() > _page;
        }

        public ICommand LastPageCommand { get { return new DelegateCommand(LastPage, LastPageCanExecute); } }
        /// <summary>
        /// The command path does nothing when already on or past the last page.
        /// </summary>
        public void LastPage()
        {
            LastPage(false);
        }
        /// <summary>
        /// forcePageChange skips the "already last" test, so the call both moves to the last page
        /// and reloads it. For example, with 4 images and `_page` 4, the unforced call returns,
        /// while the forced call reloads page 4.
        /// </summary>
        public void LastPage(bool forcePageChange)
        {
            // && binds tighter than ||, so a null collection always returns, whatever
            // forcePageChange is.
            if (ImageCollection == null || !forcePageChange && CurrentImageTypeCollectionImages.Count() <= _page)
                return;

            _page = CurrentImageTypeCollectionImages.Count();
            UpdateImage();
        }
        public bool LastPageCanExecute()
        {
            if (ImageCollection == null)
                return false;
            return CurrentImageTypeCollectionImages.Count() > _page;
        }

        public ICommand PrevPageCommand { get { return new DelegateCommand(PrevPage, PrevPageCanExecute); } }
        /// <summary>
        /// Also called by DeleteImage and ReOrderDown; each call reloads the page it moves to.
        /// </summary>
        private void PrevPage()
        {
            if (ImageCollection == null || _page <= 1)
                return;

            _page--;
            UpdateImage();
        }
        /// <summary>
        /// Depends only on the page number, not on whether a collection is loaded.
        /// </summary>
        public bool PrevPageCanExecute()
        {
            return _page > 1;
        }

        public ICommand FirstPageCommand { get { return new DelegateCommand(FirstPage, FirstPageCanExecute); } }

        /// <summary>
        /// Reloads page 1 only when not already on it.
        /// </summary>
        private void FirstPage()
        {
            if (ImageCollection == null || _page <= 1)
                return;

            _page = 1;
            UpdateImage();
        }

        public bool FirstPageCanExecute()
        {
            return _page > 1;
        }

        public ICommand OpenChoosePageCommand { get { return new DelegateCommand(OpenChoosePage, OpenChoosePageCanExecute); } }
        /// <summary>
        /// Enabled from one page upward, but OpenChoosePage returns without a prompt unless there
        /// are at least two pages.
        /// </summary>
        public bool OpenChoosePageCanExecute()
        {
            if (ImageCollection == null)
                return false;
            return (CurrentImageTypeCollectionImages.Count() > 0);
        }
        private void OpenChoosePage()
        {
            if (ImageCollection == null || CurrentImageTypeCollectionImages.Count() <= 1)
                return;

            // The Telerik prompt does not block. The typed value is handled in
            // OnPromptChoosePageSelection when the dialog closes.
            DialogParameters parameters = new DialogParameters();
            parameters.Content = "Navigate to Page #";
            parameters.Closed = new EventHandler<WindowClosedEventArgs>(OnPromptChoosePageSelection);
            parameters.Owner = System.Windows.Application.Current.MainWindow;// you can specify the window that opens the dialog here
            parameters.Theme = new Expression_DarkTheme();
            RadWindow.Prompt(parameters);
        }
        /// <summary>
        /// Cancel or an empty entry does nothing. For example, with 5 pages, typing 7 shows "Item #
        /// must be between 1 and 5", while typing 3 loads page 3.
        /// </summary>
        private void OnPromptChoosePageSelection(object sender, WindowClosedEventArgs e)
        {
            if (e.PromptResult != null && e.PromptResult != String.Empty)
            {
                Int32 selItemNum = 0;
                // Text that is not a number leaves 0, which the range check below rejects.
                Int32.TryParse(e.PromptResult, out selItemNum);
                if (selItemNum < 1 || selItemNum > CurrentImageTypeCollectionImages.Count())
                {
                    _messageBoxService.Show("Item # must be between 1 and " + CurrentImageTypeCollectionImages.Count(), "Invalid Page Number", MessageboxService.GenericMessageBoxButton.Ok, null);
                    return;
                }
                _page = selItemNum;
                UpdateImage();
            }
        }

        public ICommand HideOptionsCommand { get { return new SimpleDelegateCommand(HideOptions); } }
        /// <summary>
        /// Tool buttons are enabled only while the add-options panel is hidden.
        /// </summary>
        public bool IsEnabled { get { return OptionsVisible == Visibility.Collapsed; } }
        private void HideOptions()
        {
            OptionsVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Also notifies IsEnabled, which is derived from this value.
        /// </summary>
        public Visibility OptionsVisible
        {
            get
            {
                return _optionsVisible;
            }
            set
            {
                _optionsVisible = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("OptionsVisible"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsEnabled"));
                }
            }
        }

        #endregion

        #region Add / Remove  Image Stuff

        /// <summary>
        /// Sets the file dialog as the source, then goes through the same option check as scanning.
        /// </summary>
        public ICommand AddImageCommand { get { return new DelegateCommand(ImportFile, CanAdd); } }

        private void ImportFile()
        {
            _scanType = ScanType.FileImport;
            AddImageCheck();
        }
        /// <summary>
        /// A document that already has pages shows the options panel, from which the append,
        /// insert, replace and replace-all commands are chosen. An empty document appends straight
        /// away.
        /// </summary>
        private void AddImageCheck()
        {
            if (ImageCollection != null && CurrentImageTypeCollectionImages.Count() > 0)
                OptionsVisible = Visibility.Visible;
            else
                AppendImages();
        }
        public ICommand AppendImagesCommand { get { return new SimpleDelegateCommand(AppendImages); } }
        /// <summary>
        /// The permission check applies only when the collection already holds images of any type,
        /// so a document's first images need no right.
        /// </summary>
        private void AppendImages()
        {
            // Counts all images, not the filtered list used by AddImageCheck.
            if (ImageCollection.Images.Count() > 0 && !HasPermission(RightConstants.AddImage, RightConstants.AddImageWithPrompt, "Append Image"))
            {
                HideOptions();
                return;
            }
            _modifyImageAction = ModifyImageAction.Append;
            AppendImages(false);
        }

        /// <summary>
        /// For file import the bytes come back at once. For scan sources GetImportFile only
        /// publishes the scan request and returns null, so nothing happens here; the scanned bytes
        /// arrive later through CompleteScan.
        /// </summary>
        private void AppendImages(bool replaceAll)
        {
            HideOptions();

            // Null when the dialog was cancelled, the extension was not supported, or a scan was
            // requested.
            var ba = GetImportFile();
            ProcessAppendImage(ba, replaceAll);
        }

        /// <summary>
        /// Null bytes are ignored. When replaceAll is set, every page is deleted without a prompt
        /// before the new pages are added.
        /// </summary>
        private void ProcessAppendImage(byte[] ba, bool replaceAll)
        {
            try
            {
                if (ba != null)
                {
                    IsBusy = true;
                    // Lets the busy overlay render before the synchronous delete and add.
                    DoEvents();
                    if (replaceAll)
                        DeleteAllImages(false);
                    AddImages(ba, false);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns a TIFF byte array for file import; PDFs are converted to TIFF first. It returns
        /// null on cancel, on an unsupported extension, and for every scan type, because scans only
        /// publish an action.
        /// </summary>
        public byte[] GetImportFile()
        {
            switch (_scanType)
            {
                case ScanType.FileImport:
                    {
                        var ofd = new System.Windows.Forms.OpenFileDialog();
                        ofd.Filter = "Tiffs (*.tif;*.tiff)|*.tif;*.tiff|PDFs (*.pdf)|*.pdf";
                        if (System.Windows.Forms.DialogResult.OK == ofd.ShowDialog())
                        {
                            // Lower-cased so ".TIF" and ".Tif" match the cases below.
                            var extenstion = Path.GetExtension(ofd.FileName).ToLowerInvariant();

                            switch (extenstion)
                            {
                                case ".tif":
                                case ".tiff":
                                    return File.ReadAllBytes(ofd.FileName);
                                case ".pdf":
                                    // Only the setting value 1 takes the page-split path; every
                                    // other value goes to the default converter.
                                    switch (Singleton.Setting.UseABCPDFToConvertPDFsToTiffs)
                                    {
                                        case 1:
                                            //([UseABCPDFToConvertPDFsToTiffs] = 1) then we process the document the ABCPDF way which breaks the document up into separate pages and then re-merges them identifying each one as CCITT4
                                            var listBytes = new List<byte[]>(); // make a list to put the ByteArrays into
                                            byte[][] arrBytes = ConvertTifToPDF.PDFToSeperateTiffPages(File.ReadAllBytes(ofd.FileName), 0);
                                            for (int i = 0; i < arrBytes.Length; i++) //run through new array and populate List
                                                listBytes.Add(arrBytes[i]);
                                            return Tiff.FromSinglePagesToMultiPage(listBytes);
                                        default:
                                            //([UseABCPDFToConvertPDFsToTiffs] is null, = 0, etc.) then we process the PDF the way we currently assume, ie with the existing code
                                            return PDFConverter.GetTifFromPDF(File.ReadAllBytes(ofd.FileName));
                                    }
                                // Shows the unsupported extension and falls through to the null
                                // return.
                                default:
                                    _messageBoxService.Show("Unsupported File Extension: " + Path.GetExtension(ofd.FileName), "Unsupported File Extension");
                                    break;
                            }

                        }
                    }
                    break;
                // The three scan cases differ only in the action they publish.
                case ScanType.Scan:
                    {
                        this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Scan, this));
                    }
                    break;
                case ScanType.ScanDuplex:
                    {
                        this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScanDuplex, this));
                    }
                    break;
                case ScanType.ScanUI:
                    {
                        this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ScanUI, this));
                    }
                    break;
            }
            return null;
        }

        public ICommand ReplaceEntireDocumentCommand { get { return new SimpleDelegateCommand(ReplaceEntireDocument); } }
        /// <summary>
        /// The options panel is hidden before the permission check, so a refused override also
        /// closes it.
        /// </summary>
        private void ReplaceEntireDocument()
        {
            HideOptions();
            if (!HasPermission(RightConstants.DeleteAndReplaceImage, RightConstants.DeleteAndReplaceImageWithPrompt, "Replace All Pages")) return;
            _modifyImageAction = ModifyImageAction.ReplaceAll;
            AppendImages(true);
        }

        public ICommand ReplacePageCommand { get { return new SimpleDelegateCommand(ReplacePage); } }
        /// <summary>
        /// The edit is recorded before reading the source, so a scan that finishes later is also
        /// handled as a single-page replace.
        /// </summary>
        private void ReplacePage()
        {
            HideOptions();
            if (!HasPermission(RightConstants.DeleteAndReplaceImage, RightConstants.DeleteAndReplaceImageWithPrompt, "Replace Page")) return;
            _modifyImageAction = ModifyImageAction.Replace;
            var ba = GetImportFile();
            ProcessReplacePage(ba);
        }

        /// <summary>
        /// Overwrites the current image's bytes with the first page of the incoming TIFF. For
        /// example, importing a 3-page TIFF replaces only the current page with page 1 of it; the
        /// other two are not used.
        /// </summary>
        private void ProcessReplacePage(byte[] ba)
        {
            try
            {
                if (ba != null)
                {
                    IsBusy = true;
                    DoEvents();

                    var pages = Tiff.ToSinglePages(ba);

                    // GetSaveProps supplies the shared save settings used for every image write.
                    CurrentImage.SetImageBytes(pages[0], GetSaveProps());
                    // Called with CurrentImage after its bytes are replaced, before the page is
                    // reloaded.
                    ImageCollection.RemoveOriginalImage(CurrentImage);

                    UpdateImage();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Writes bytes into the current image only. Nothing is reloaded or notified; the caller
        /// refreshes the view.
        /// </summary>
        public void UpdateImage(byte[] ba)
        {
            CurrentImage.SetImageBytes(ba, GetSaveProps());
        }

        /// <summary>
        /// Passes the page's old and new bytes to the collection for the current Page.
        /// HasOriginalImage is then set to true, whatever the collection decided.
        /// </summary>
        public void AddOriginalImageIfNecassry(Byte[] original, Byte[] newbytes)
        {
            _imageCollection.AddOriginalImageIfNecassry(original, newbytes, Page, this.GetSaveProps());
            // Set before UpdateImageProps so the restore and original-view buttons refresh with
            // the new value.
            HasOriginalImage = true;
            UpdateImageProps();
        }

        public ICommand InsertPageCommand { get { return new SimpleDelegateCommand(InsertPage); } }
        /// <summary>
        /// Same permission rule as appending: a right is needed only when the collection already
        /// has images.
        /// </summary>
        private void InsertPage()
        {
            if (ImageCollection.Images.Count() > 0 && !HasPermission(RightConstants.AddImage, RightConstants.AddImageWithPrompt, "Insert Page"))
            {
                HideOptions();
                return;
            }

            // The options panel closes on both the refused and the allowed path.
            HideOptions();
            _modifyImageAction = ModifyImageAction.Insert;
            var ba = GetImportFile();

            try
            {
                if (ba != null)
                {
                    IsBusy = true;
                    DoEvents();
                    AddImages(ba, true);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Add, scan and annotate need a loaded collection and a viewer that is not read-only.
        /// </summary>
        public bool CanAdd()
        {
            return ImageCollection != null && ReadOnly != true;
        }
        /// <summary>
        /// The first call reads all settings; later calls return the same object, so settings
        /// changed afterwards are not picked up by this instance.
        /// </summary>
        public DocumentImageSaveProps GetSaveProps()
        {
            if (_diProps == null)
                _diProps = new DocumentImageSaveProps(ServiceAgent.ServiceLocator.SettingService.GetAll());
            return _diProps;
        }
        /// <summary>
        /// Splits the TIFF into single pages and adds one image per page. The pages are inserted
        /// relative to the current image, or created as new images. The document is then stamped
        /// and the list refreshed. An append then shows the first added page: with 4 existing pages
        /// and 3 added, `_page` becomes 7 - 3 + 1 = 5.
        /// </summary>
        private void AddImages(byte[] ba, bool insert)
        {
            // An empty page list adds nothing, but the refresh and the stamp still run.
            var pages = Tiff.ToSinglePages(ba);
            foreach (var page in pages)
            {
                IImage img=null;
                // Each insert call gets the same CurrentImage, because CurrentImage does not
                // change inside the loop.
                if(insert)
                    img = ImageCollection.InsertNewImage(CurrentImage,null,null);
                else
                    img = ImageCollection.CreateNewImage();
                img.SetImageBytes(page, GetSaveProps());
            }

            // Rebuilt before stamping so the list includes the new images.
            UpdateImageCollection();
            // Stamping assigns a new ImageCollection, which resets `_page` to 1 and reloads. An
            // insert keeps that 1, because only an append sets `_page` below.
            PerformStampDocument();
            UpdateImageCollection();
            // The count is read from the list rebuilt after stamping.
            if (!insert)
                _page = CurrentImageTypeCollectionImages.Count() - pages.Count() + 1;
            UpdateImage();
        }


        public ICommand StampDocumentCommand { get { return new DelegateCommand(StampDocument); } }
        /// <summary>
        /// Defers the stamp through UIHelper.SetTimeout instead of running it inside the command
        /// call.
        /// </summary>
        private void StampDocument()
        {
            UIHelper.SetTimeout(100, () => PerformStampDocument());
        }
        /// <summary>
        /// Sends the case and the document to the service and shows the document it returns.
        /// Setting ImageCollection resets the page to 1 and reloads.
        /// </summary>
        private void PerformStampDocument()
        {
            // The previous busy value is restored instead of false. When AddImages runs this while
            // already busy, the overlay stays up until the outer operation ends.
            bool oldValue = IsBusy;
            try
            {
                IsBusy = true;
                DoEvents();


                Document opDoc = (ImageCollection as Document);

                opDoc = ServiceAgent.ServiceLocator.ImageManagementService.StampDocumentImage(_case, opDoc, -1);

                // Assigned through the property, not the field, so the filtered list, the page and
                // the image are all rebuilt from the returned document.
                ImageCollection = opDoc;
            }
            finally
            {
                IsBusy = oldValue;
            }
        }

        public ICommand RemoveStampDocumentCommand { get { return new DelegateCommand(RemoveStampDocument); } }
        private void RemoveStampDocument()
        {
            UIHelper.SetTimeout(100, () => PerformRemoveStampDocument());
        }
        /// <summary>
        /// Mirrors PerformStampDocument, but with the remove call. It restores the previous busy
        /// value the same way.
        /// </summary>
        private void PerformRemoveStampDocument()
        {
            bool oldValue = IsBusy;
            try
            {
                IsBusy = true;
                DoEvents();
                Document opDoc = (ImageCollection as Document);
                opDoc = ServiceAgent.ServiceLocator.ImageManagementService.RemoveStampDocumentImage(_case, opDoc, -1);

                ImageCollection = opDoc;
            }
            finally
            {
                IsBusy = oldValue;
            }
        }


        /// <summary>
        /// Read from the settings on each access. Add and insert stamp the document whatever this
        /// value is.
        /// </summary>
        public bool ShowAddRemoveStamp { get { return Singleton.Setting.StampDocumentImagesOnAdd; } }



        /// <summary>
        /// Inserts a given image relative to the current one, optionally behind it, then reloads
        /// the current page number.
        /// </summary>
        public void AddImage(IImage img,IImage opposite,bool behind=false)
        {
            img=ImageCollection.InsertNewImage(CurrentImage,img,opposite,behind);
            UpdateImageCollection();
            UpdateImage();
        }

        public ICommand DeleteImageCommand { get { return new DelegateCommand(DeleteImage, ImageIsLoaded); } }
        /// <summary>
        /// Most commands stay disabled until a page is shown.
        /// </summary>
        private bool ImageIsLoaded()
        {
            return CurrentImage != null;
        }
        private void DeleteImage()
        {
            DeleteImage(true);
        }
        /// <summary>
        /// With prompt false, both the confirmation and the permission check are skipped. After
        /// removal, a page past the new end steps back once. For example, deleting page 3 of 3
        /// moves to page 2. Deleting the only page leaves `_page` at 1, PrevPage does nothing, and
        /// the view shows "0 of 0".
        /// </summary>
        public void DeleteImage(bool prompt)
        {
            // The question comes before the permission check, so the override window only opens
            // after the user has confirmed.
            if (prompt && MessageboxService.GenericMessageBoxResult.No == _messageBoxService.Show("Are you sure you want to delete the current page?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null))
                return;

            // The same DeleteAndReplaceImage pair used by both replace commands.
            if (prompt && !HasPermission(RightConstants.DeleteAndReplaceImage, RightConstants.DeleteAndReplaceImageWithPrompt, "Delete Page")) return;

            try
            {
                IsBusy = true;
                ImageCollection.RemoveImage(CurrentImage);
                UpdateImageCollection();
                // PrevPage reloads on its own; the UpdateImage after it loads the same page again.
                if (CurrentImageTypeCollectionImages.Count() < _page)
                    PrevPage();
                UpdateImage();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand DeleteAllImagesCommand { get { return new DelegateCommand(DeleteAllImages, ImageIsLoaded); } }
        private void DeleteAllImages()
        {
            DeleteAllImages(true);
        }
        /// <summary>
        /// Replace-all calls it with showPrompt false, so that path needs neither the confirmation
        /// nor the delete right of its own. The page number is not reset; the reload finds an empty
        /// list and shows "0 of 0".
        /// </summary>
        private void DeleteAllImages(bool showPrompt = true)
        {
            // As in DeleteImage, the question is asked before the permission check.
            if (showPrompt)
            {
                if (MessageboxService.GenericMessageBoxResult.No == _messageBoxService.Show("Are you sure you want to delete ALL pages?", "Confirm Delete", MessageboxService.GenericMessageBoxButton.YesNo, null))
                    return;

                if (!HasPermission(RightConstants.DeleteAndReplaceImage, RightConstants.DeleteAndReplaceImageWithPrompt, "Delete All Pages")) return;
            }

            try
            {
                IsBusy = true;
                ImageCollection.RemoveAllImages();
                UpdateImageCollection();
                UpdateImage();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Arrange Image Stuff

        /// <summary>
        /// Returned as a string so it can bind directly to a Visibility.
        /// </summary>
        public string ReOrderMode { get { if (_reorderMode) return "Visible"; else return "Collapsed"; } }

        public ICommand ChangeReOrderModeCommand { get { return new DelegateCommand(ChangeReorderMode, CanChangeReOrderMode); } }
        /// <summary>
        /// Reordering needs at least two pages in the filtered list.
        /// </summary>
        public bool CanChangeReOrderMode()
        {
            return ImageCollection != null && CurrentImageTypeCollectionImages.Count() > 1;
        }
        public void ChangeReorderMode()
        {
            _reorderMode = !_reorderMode;
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReOrderMode"));

        }

        public ICommand ReOrderUpCommand { get { return new DelegateCommand(ReOrderUp, NextPageCanExecute); } }
        /// <summary>
        /// Uses NextPageCanExecute as its gate and ends with NextPage, so it is offered only when a
        /// later page exists, and the view moves forward one page after the move.
        /// </summary>
        private void ReOrderUp()
        {
            ImageCollection.MoveUp(CurrentImage);
            UpdateImageCollection();
            NextPage();
        }
        public ICommand ReOrderDownCommand { get { return new DelegateCommand(ReOrderDown, PrevPageCanExecute); } }
        /// <summary>
        /// The mirror of ReOrderUp: gated by PrevPageCanExecute, and it steps back one page after
        /// the move.
        /// </summary>
        private void ReOrderDown()
        {
            ImageCollection.MoveDown(CurrentImage);
            UpdateImageCollection();
            PrevPage();
        }

        #endregion

        #region Some strange PDF and Tiff Stuff



        /// <summary>
        /// Notifies only SaveRotateVisibility, the one property that depends on this value.
        /// </summary>
        public int Rotated
        {
            get { return _rotated; }
            set
            {
                _rotated = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SaveRotateVisibility"));
            }
        }

        /// <summary>
        /// Compares against the NotReadOnly string, so read-only mode hides the save-rotation
        /// button even with a pending rotation.
        /// </summary>
        public Visibility SaveRotateVisibility
        {
            get
            {
                if (NotReadOnly == "Visible" && _rotated > 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public ICommand SaveRotateCommand { get { return new SimpleDelegateCommand(UpdateSourceImageFromControl); } }
        /// <summary>
        /// Publishes a request to copy the control's image back into the source, then clears the
        /// pending rotation so the save button hides.
        /// </summary>
        private void UpdateSourceImageFromControl()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.UpdateSourceImageFromControl, this));
            Rotated = -1;
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SaveRotateVisibility"));
        }

        /// <summary>
        /// Used to enable edits that make sense only on normal images when the viewer is writable.
        /// </summary>
        public bool NotReadOnlyAndNormalImage { get { return !_isReadOnly && ImageType == ImageType.Normal; } }
        /// <summary>
        /// Returned as a string for direct binding to a Visibility.
        /// </summary>
        public string NotReadOnly { get { return _isReadOnly ? "Collapsed" : "Visible"; } }
        public bool ReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ReadOnly"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotReadOnly"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotReadOnlyAndNormalImage"));
                }
            }
        }

        /// <summary>
        /// Returns one byte array per page, indexed by sequence minus one. For example, 3 pages
        /// fill result[0..2] from sequences 1, 2 and 3. It returns null when there is no collection
        /// or the list is empty.
        /// </summary>
        public byte[][] GetDocumentPages()
        {
            if (ImageCollection == null || CurrentImageTypeCollectionImages.Count() == 0)
                return null;

            var result = new byte[CurrentImageTypeCollectionImages.Count()][];
            // Each sequence is searched for with its own query, so the order of the filtered list
            // does not matter, only that the sequences run from 1 to the count.
            for (var i = 1; i <= CurrentImageTypeCollectionImages.Count(); i++)
            {
                var image = CurrentImageTypeCollectionImages.Where(t => t.ImageSequence == i).FirstOrDefault();
                result[i - 1] = ServiceAgent.ServiceLocator.ImageManagementService.GetImage(image);
            }
            return result;
        }
        public ICommand ExportTheImageToPDFCommand { get { return new DelegateCommand(ExportTheImageToPDF, ImageIsLoaded); } }
        /// <summary>
        /// Builds one PDF of every page of the current image type, not only the page shown, and
        /// writes it to the chosen path.
        /// </summary>
        private void ExportTheImageToPDF()
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Portable Document Format|*.pdf";
            if (System.Windows.Forms.DialogResult.OK == sfd.ShowDialog())
            {
                byte[] pdfBytes = ServiceAgent.ServiceLocator.ImageManagementService.GetPDF(ImageCollection, ImageType);
                File.WriteAllBytes(sfd.FileName, pdfBytes);
            }
        }

        public ICommand ViewPDFCommand { get { return new DelegateCommand(ViewPDF, ImageIsLoaded); } }
        /// <summary>
        /// Writes the document's PDF to a temp path that ends in ".pdf" and opens it with the
        /// shell. The file is left in place for the program that opens it.
        /// </summary>
        private void ViewPDF()
        {
            try
            {
                IsBusy = true;
                // GetTempFileName creates an empty file; it is deleted because only the name is
                // needed.
                string tempFile = Path.GetTempFileName();
                if (File.Exists(tempFile)) File.Delete(tempFile);
                // The extension is appended so the shell picks the PDF handler. A stale file with
                // that name is removed first.
                tempFile += ".pdf";
                if (File.Exists(tempFile)) File.Delete(tempFile);

                byte[] pdfBytes = ServiceAgent.ServiceLocator.ImageManagementService.GetPDF(ImageCollection, ImageType);

                File.WriteAllBytes(tempFile, pdfBytes);
                // Opens the file with its default associated program.
                System.Diagnostics.Process.Start(tempFile);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand ExportTheImageToTiffCommand { get { return new DelegateCommand(ExportTheImageToTiff, ImageIsLoaded); } }
        private void ExportTheImageToTiff()
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Tiff Images (*.tif;*.tiff)|*.tif;*.tiff";
            if (System.Windows.Forms.DialogResult.OK == sfd.ShowDialog())
                File.WriteAllBytes(sfd.FileName, GetMultiPageTiff());
        }

        public byte[] GetMultiPageTiff()
        {
            return ServiceAgent.ServiceLocator.ImageManagementService.GetMultiPageTiff(ImageCollection, ImageType);
        }

        public ICommand EmailDocumentAsTiffCommand { get { return new DelegateCommand(EmailDocumentAsTiff, ImageIsLoaded); } }
        /// <summary>
        /// Writes a multi-page TIFF of the current image type to the temp folder, replacing any
        /// file of the same name, and attaches it to a new Outlook message with the other arguments
        /// empty or false.
        /// </summary>
        private void EmailDocumentAsTiff()
        {
            var tiffBytes = GetMultiPageTiff();

            // The file name comes from DocumentFileSafeName, so documents with the same
            // description and case number share one temp path.
            string tempFile = System.IO.Path.GetTempPath() + String.Format("{0}.tif", DocumentFileSafeName);

            // An old export with the same name is removed before the new bytes are written.
            if (File.Exists(tempFile)) File.Delete(tempFile);

            File.WriteAllBytes(tempFile, tiffBytes);

            var files = new StringCollection(); files.Add(tempFile);
            // Only the attachment is filled in; every other argument is empty or false.
            OutlookEmail.CreateEMail(String.Empty, String.Empty, false, String.Empty, files);
        }


        public ICommand EmailDocumentAsPDFCommand { get { return new DelegateCommand(EmailDocumentAsPDF, ImageIsLoaded); } }
        /// <summary>
        /// Same flow as the TIFF email, but with a PDF built for the current image type.
        /// </summary>
        private void EmailDocumentAsPDF()
        {
            var pdfBytes = ServiceAgent.ServiceLocator.ImageManagementService.GetPDF(ImageCollection, ImageType);

            string tempFile = System.IO.Path.GetTempPath() + String.Format("{0}.pdf", DocumentFileSafeName);

            if (File.Exists(tempFile)) File.Delete(tempFile);

            File.WriteAllBytes(tempFile, pdfBytes);

            var files = new StringCollection(); files.Add(tempFile);
            OutlookEmail.CreateEMail(String.Empty, String.Empty, false, String.Empty, files);
        }

        public ICommand EmailAllCaseDocumentsAsPDFCommand { get { return new DelegateCommand(EmailAllCaseDocumentsAsPDF); } }
        /// <summary>
        /// Builds one PDF per case document, for this viewer's image type, and attaches them all to
        /// a single email. Documents that give no bytes are skipped. When no file results, a
        /// message is shown instead of an email.
        /// </summary>
        private void EmailAllCaseDocumentsAsPDF()
        {
            // Checked before any work, so a missing case or an empty document list only shows the
            // message.
            if (Case == null || Case.Documents == null || Case.Documents.Count() == 0)
            {
                _messageBoxService.Show("No Document images found to email", "Nothing Found");
                return;
            }
            var files = new StringCollection();
            // Each document is named by GetDocumentSafeFileName, which combines its own
            // description with this viewer's case number.
            foreach (Document d in Case.Documents)
            {
                var imageCol = d as IImages;
                if (imageCol != null)
                {
                    var bytes = ServiceAgent.ServiceLocator.ImageManagementService.GetPDF(imageCol, ImageType);
                    // Null or empty PDFs are skipped, so documents without images of this type add
                    // no attachment.
                    if (bytes != null && bytes.Length > 0)
                    {
                        string tempFile = System.IO.Path.GetTempPath() + String.Format("{0}.pdf", GetDocumentSafeFileName(d));
                        if (File.Exists(tempFile)) File.Delete(tempFile);
                        File.WriteAllBytes(tempFile, bytes);
                        files.Add(tempFile);
                    }
                }
            }
            if (files.Count == 0)
            {
                _messageBoxService.Show("No Document images found to email.", "Nothing Found");
                return;
            }
            OutlookEmail.CreateEMail(String.Empty, String.Empty, false, String.Empty, files);
        }

        public ICommand EmailAllCaseDocumentsAsTIFCommand { get { return new DelegateCommand(EmailAllCaseDocumentsAsTIF); } }
        /// <summary>
        /// The TIFF version of the bulk email. It differs in skipping, before calling the service,
        /// any document with no images of the current type.
        /// </summary>
        private void EmailAllCaseDocumentsAsTIF()
        {
            if (Case == null || Case.Documents == null || Case.Documents.Count() == 0)
            {
                _messageBoxService.Show("No Document images found to email", "Nothing Found");
                return;
            }
            var files = new StringCollection();
            foreach (Document d in Case.Documents)
            {
                var imageCol = d as IImages;
                // The type is compared as a trimmed lower-case string against the enum name, as
                // elsewhere in this class.
                if (imageCol != null && d.DocumentImages.Where(t => t.ImageType.NullSafeTrimToLower() == ImageType.ToString().NullSafeTrimToLower())?.Count() > 0)
                {
                    var bytes = ServiceAgent.ServiceLocator.ImageManagementService.GetMultiPageTiff(imageCol, ImageType);
                    if (bytes != null && bytes.Length > 0)
                    {
                        string tempFile = System.IO.Path.GetTempPath() + String.Format("{0}.tif", GetDocumentSafeFileName(d));
                        if (File.Exists(tempFile)) File.Delete(tempFile);
                        File.WriteAllBytes(tempFile, bytes);
                        files.Add(tempFile);
                    }
                }
            }
            if (files.Count == 0)
            {
                _messageBoxService.Show("No Document images found to email.", "Nothing Found");
                return;
            }
            OutlookEmail.CreateEMail(String.Empty, String.Empty, false, String.Empty, files);
        }
        #endregion

        /// <summary>
        /// Joins the document's safe description and the case's safe number with " - ". For
        /// example, "Deed" and "A12" give "Deed - A12". With a case but no document the result is "
        /// - A12", and with neither it is "Image".
        /// </summary>
        public string DocumentFileSafeName
        {
            get
            {
                var result = "";
                Document dc = ImageCollection as Document;
                if (dc != null)
                    result += dc.SimpleFileSafeDescription;

                if (Case != null)
                    result += " - " + Case.SimpleFileSafeCaseNumber;

                // The fallback applies only when neither part added any text.
                if (result.IsEmpty())
                    result = "Image";
                return result;
            }
        }
        /// <summary>
        /// The same naming rule as DocumentFileSafeName, but for a given document instead of the
        /// one shown.
        /// </summary>
        public string GetDocumentSafeFileName(Document doc)
        {
            var result = "";

            if (doc != null)
                result += doc.SimpleFileSafeDescription;

            if (Case != null)
                result += " - " + Case.SimpleFileSafeCaseNumber;

            if (result.IsEmpty())
                result = "Image";
            return result;
        }

        public ICommand ForceToRedactionCommand { get { return new DelegateCommand(ForceToRedaction); } }
        /// <summary>
        /// Writes status 4 directly, with no permission check and no prompt.
        /// </summary>
        private void ForceToRedaction()
        {
            ImageCollection.RedactStatus = 4;
        }

        /// <summary>
        /// With AutoSetRedaction on, the status is always set. With only PromptToSetRedaction on,
        /// the user is asked, and only when the document requires redaction and is not already at
        /// that status. With neither setting on, nothing changes.
        /// </summary>
        public void SetRedactionStatusToRedacted()
        {
            var always = Singleton.Setting.AutoSetRedaction;
            var prompt = Singleton.Setting.PromptToSetRedaction;
            // A yes answer reuses the `always` flag, so one assignment below covers both the
            // automatic and the prompted case.
            if (!always && prompt)
            {
                if (ImageCollection != null && ImageCollection.RedactStatus != Document.READYTOBESENTREDACTIONREVIEWED)
                {
                    // Documents that do not require redaction get no question and keep their
                    // status.
                    if (ImageCollection.RequiresRedaction)
                        always = _messageBoxService.Show("Do you want to change this document status to redacted?", "Set to Redacted", MessageboxService.GenericMessageBoxButton.YesNo, null) == MessageboxService.GenericMessageBoxResult.Yes;
                }
            }

            if (always)
            {
                ImageCollection.RedactStatus = Document.READYTOBESENTREDACTIONREVIEWED;
            }
        }

        /// <summary>
        /// Hidden in annotate mode. Otherwise it follows the ShowSendToRedaction setting.
        /// </summary>
        public Visibility SendToRedactionVisibility { get { if (_annotateMode) return Visibility.Collapsed; else return Singleton.Setting.ShowSendToRedaction ? Visibility.Visible : Visibility.Collapsed; } }

        public ICommand HidePageFromWebCommand { get { return new DelegateCommand(HidePageFromWeb, ImageIsLoaded); } }
        
        /// <summary>
        /// Toggles the current page's hide flag and copies it to the original image with the same
        /// sequence. The two copies of a page therefore stay in step.
        /// </summary>
        private void HidePageFromWeb()
        {
            // A null flag counts as false, so the first toggle sets it to true.
            CurrentImage.HideFromWeb = !CurrentImage.HideFromWeb.GetValueOrDefault(false);
            // Searched in all images, because the filtered list holds only the current type.
            IImage origImg = ImageCollection.Images.FirstOrDefault(t => (t.ImageSequence.GetValueOrDefault() == CurrentImage.ImageSequence.GetValueOrDefault() && t.ImageType.NullSafeTrimToLower() == ImageType.Original.ToString().NullSafeTrimToLower()));
            if (origImg != null)
                origImg.HideFromWeb = CurrentImage.HideFromWeb;
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HideFromWeb"));
        }
        public ICommand HideDocumentFromWebCommand { get { return new DelegateCommand(HideDocumentFromWeb, ImageIsLoaded); } }

        /// <summary>
        /// Reports false when no page is shown or when the page's flag is null.
        /// </summary>
        public bool HideFromWeb
        {
            get
            {
                if (CurrentImage == null)
                    return false;
                return CurrentImage.HideFromWeb.GetValueOrDefault(false);
            }
        }

        public bool ShowPrintExportCog
        {
            get
            {
                return _showPrintExportCog;
            }
            set
            {
                _showPrintExportCog = true;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowPrintExportCog"));
            }
        }


        /// <summary>
        /// Uses the flag of the first image with sequence 1 in the whole collection as the
        /// reference, and sets the opposite value on every image of every type. For example, if
        /// page 1 is hidden, every page becomes visible.
        /// </summary>
        private void HideDocumentFromWeb()
        {
            // Any image type can be this first match, whichever comes first in Images.
            IImage img = ImageCollection.Images.Where(t => t.ImageSequence == 1).FirstOrDefault();
            var val = !img.HideFromWeb.GetValueOrDefault(false);
            // Every image gets the same value, whatever its own flag was before.
            foreach (IImage iimg in ImageCollection.Images)
            {
                iimg.HideFromWeb = val;
            }
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("HideFromWeb"));
        }

        public ICommand FitHeightCommand { get { return new DelegateCommand(FitHeight, ImageIsLoaded); } }
        /// <summary>
        /// This and the view commands below only publish an ImageAction. A subscriber does the
        /// fitting, zooming or printing on the control.
        /// </summary>
        private void FitHeight()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.FitHeight, this));
        }
        public ICommand FitWidthCommand { get { return new DelegateCommand(FitWidth, ImageIsLoaded); } }
        private void FitWidth()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.FitWidth, this));
        }

        public ICommand RotateLeftCommand { get { return new DelegateCommand(RotateLeft, ImageIsLoaded); } }
        /// <summary>
        /// Publishing a rotation does not change Rotated here. Rotated is reset to -1 only by
        /// UpdateImage and by saving the rotation.
        /// </summary>
        private void RotateLeft()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.RotateLeft, this));
        }

        public ICommand RotateRightCommand { get { return new DelegateCommand(RotateRight, ImageIsLoaded); } }
        private void RotateRight()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.RotateRight, this));
        }

        public ICommand DespeckleCommand { get { return new DelegateCommand(Despeckle, ImageIsLoaded); } }
        private void Despeckle()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Despeckle, this));
        }

        public ICommand DeskewCommand { get { return new DelegateCommand(Deskew, ImageIsLoaded); } }
        private void Deskew()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Deskew, this));
        }


        /// <summary>
        /// Printing works from the published action. No bytes are prepared here.
        /// </summary>
        public ICommand PrintDocumentCommand { get { return new DelegateCommand(PrintDocument, ImageIsLoaded); } }
        private void PrintDocument()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.PrintDocument, this));
        }

        public ICommand PrintViewCommand { get { return new DelegateCommand(PrintView, ImageIsLoaded); } }
        private void PrintView()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.PrintView, this));
        }

        public ICommand OCRLegalCommand { get { return new DelegateCommand(OCRLegal, ImageIsLoaded); } }
        private void OCRLegal()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.OCRLegal, this));
        }

        /// <summary>
        /// OCR results come back with the view model that asked. A result for another instance is
        /// dropped. The text is published as an OCRLegal event with no further processing.
        /// </summary>
        public void CompleteOCRLegal(String legal, ImageViewModel vm)
        {
            // Several viewers can be open at once, so this check keeps one viewer from taking
            // another's OCR result.
            if (!this.Equals(vm))
                return;
            this.GetEvent<OCRLegal>().Publish(legal);
        }

        public ICommand OCRParcelIDCommand { get { return new DelegateCommand(OCRParcelID, ImageIsLoaded); } }
        private void OCRParcelID()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.OCRParcelID, this));
        }
        /// <summary>
        /// Same instance filter as CompleteOCRLegal, but relayed as an OCRParcelID event.
        /// </summary>
        public void CompleteOCRParcelID(String parcelID, ImageViewModel vm)
        {
            if (!this.Equals(vm))
                return;
            this.GetEvent<OCRParcelID>().Publish(parcelID);
        }

        public ICommand OCRClipboardCommand { get { return new DelegateCommand(OCRClipboard, ImageIsLoaded); } }
        private void OCRClipboard()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.OCRClipboard, this));
        }


        public ICommand ScanCommand { get { return new DelegateCommand(Scan, CanAdd); } }
        /// <summary>
        /// Marks the source as a simplex scan and goes through the options check. The actual scan
        /// is only requested later, through GetImportFile.
        /// </summary>
        public void Scan()
        {
            _scanType = ScanType.Scan;
            AddImageCheck();
        }

        public ICommand ScanDuplexCommand { get { return new DelegateCommand(ScanDuplex, CanAdd); } }
        private void ScanDuplex()
        {
            _scanType = ScanType.ScanDuplex;
            AddImageCheck();
        }

        /// <summary>
        /// Applies scanned bytes with the edit recorded in `_modifyImageAction`. On a document with
        /// no pages that edit is Append, because AddImageCheck calls AppendImages directly.
        /// </summary>
        public void CompleteScan(byte[] ba, ImageViewModel vm)
        {
            if (!this.Equals(vm))
                return;
            ModifyImage(_modifyImageAction, ba);
        }

        /// <summary>
        /// Sends the bytes to the same helpers used for file import. An action outside the four
        /// cases does nothing. The inner helpers also clear IsBusy in their own finally blocks.
        /// </summary>
        public void ModifyImage(ModifyImageAction action, byte[] ba)
        {
            try
            {
                IsBusy = true;

                // Replace uses only the first page of the bytes; ReplaceAll deletes every page
                // without a prompt before appending.
                switch (action)
                {
                    case ModifyImageAction.Append:
                        AddImages(ba, false);
                        break;
                    case ModifyImageAction.Insert:
                        AddImages(ba, true);
                        break;
                    case ModifyImageAction.Replace:
                        ProcessReplacePage(ba);
                        break;
                    case ModifyImageAction.ReplaceAll:
                        ProcessAppendImage(ba, true);
                        break;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        public ICommand ScanUICommand { get { return new DelegateCommand(ScanUI, CanAdd); } }
        /// <summary>
        /// Same path as Scan, but it requests a scan with the scanner's own interface.
        /// </summary>
        private void ScanUI()
        {
            _scanType = ScanType.ScanUI;
            AddImageCheck();
        }

        public ICommand SelectScannerCommand { get { return new DelegateCommand(SelectScanner); } }
        /// <summary>
        /// Only publishes the request; this class keeps no scanner choice.
        /// </summary>
        private void SelectScanner()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.SelectScanSource, this));
        }

        public ICommand ChangeBrightnessCommand { get { return new DelegateCommand(ChangeBrightness); } }
        private void ChangeBrightness()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ChangeBrightness, this));
        }

        /// <summary>
        /// The zoom commands set no zoom value here. Each publishes its own action for the control.
        /// </summary>
        public ICommand ZoomInCommand { get { return new DelegateCommand(ZoomIn); } }
        private void ZoomIn()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ZoomIn, this));
        }
        public ICommand ZoomOutCommand { get { return new DelegateCommand(ZoomOut); } }
        private void ZoomOut()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ZoomOut, this));
        }

        public ICommand Zoom25Command { get { return new DelegateCommand(Zoom25); } }
        private void Zoom25()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom25, this));
        }
        public ICommand Zoom50Command { get { return new DelegateCommand(Zoom50); } }
        private void Zoom50()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom50, this));
        }
        public ICommand Zoom100Command { get { return new DelegateCommand(Zoom100); } }
        private void Zoom100()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom100, this));
        }
        public ICommand Zoom200Command { get { return new DelegateCommand(Zoom200); } }
        private void Zoom200()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom200, this));
        }
        public ICommand Zoom300Command { get { return new DelegateCommand(Zoom300); } }
        private void Zoom300()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom300, this));
        }
        public ICommand Zoom400Command { get { return new DelegateCommand(Zoom400); } }
        private void Zoom400()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom400, this));
        }
        public ICommand Zoom500Command { get { return new DelegateCommand(Zoom500); } }
        private void Zoom500()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Zoom500, this));
        }

        public ICommand ZoomRectangleCommand { get { return new DelegateCommand(ZoomRectangle); } }
        private void ZoomRectangle()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ZoomRectangle, this));
        }

        public ICommand MagnifyCommand { get { return new DelegateCommand(Magnify); } }
        private void Magnify()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.Magnify, this));
        }

        public ICommand SelectMarkCommand { get { return new DelegateCommand(SelectMark); } }
        private void SelectMark()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.SelectMark, this));
        }

        public ICommand HandModeCommand { get { return new DelegateCommand(HandMode); } }
        private void HandMode()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.HandMode, this));
        }

        public ICommand ArrowModeCommand { get { return new DelegateCommand(ArrowMode); } }
        private void ArrowMode()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ArrowMode, this));
        }

        /// <summary>
        /// Needs the same conditions as adding: a loaded collection and a viewer that is not
        /// read-only.
        /// </summary>
        public ICommand AnnotateCommand { get { return new DelegateCommand(ChangeAnnotateMode, CanAdd); } }

        public ICommand CancelAnnotateModeCommand { get { return new DelegateCommand(CancelAnnotateMode); } }
        /// <summary>
        /// Leaves annotate mode and discards the marks. Unlike BurnIn, it also clears annotations,
        /// which can reload the current page's bytes.
        /// </summary>
        private void CancelAnnotateMode()
        {
            _annotateMode = false;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotAnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SendToRedactionVisibility"));
            }
            // Runs after the notifications, so the buttons already show the normal mode when the
            // control clears.
            ClearAnnotations();
        }
        /// <summary>
        /// When the page has an original, reloads the current image's bytes. This replaces any
        /// original bytes that LoadOrigImageForAnnotations placed in `_imageSource`. The clear
        /// request is then published either way.
        /// </summary>
        public void ClearAnnotations()
        {
            // A null collection counts as having no original.
            if (_imageCollection?.HasOriginalImage(Page) ?? false)
                _imageSource = ServiceAgent.ServiceLocator.ImageManagementService.GetImage(CurrentImage);
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ClearAnnotations, this));
        }

        public ICommand BurnInCommand { get { return new DelegateCommand(BurnIn); } }
        /// <summary>
        /// Leaves annotate mode without clearing annotations, then asks the control to burn them
        /// into the image.
        /// </summary>
        private void BurnIn()
        {
            _annotateMode = false;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotAnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SendToRedactionVisibility"));
            }
            // Published after the flag is cleared, so a subscriber already sees the viewer out of
            // annotate mode.
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.BurnIn, this));
        }

        /// <summary>
        /// Needs the RedactDocument right or a successful override. Entering the mode loads
        /// annotations and selects the mark tool. Leaving it through this toggle neither clears nor
        /// burns in anything.
        /// </summary>
        private void ChangeAnnotateMode()
        {
            if (!ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission(RightConstants.RedactDocument))
            {
                OverrideParams op = new OverrideParams();
                op.Permissions = RightConstants.RedactDocument.ToString();
                op.Prompt = "Redact Document";
                NavigationController.ShowOverrideWindow(op);
                if (!op.OverrideSucceeded)
                    return;
            }

            // The same command both enters and leaves the mode.
            _annotateMode = !_annotateMode;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("AnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NotAnnotateMode"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SendToRedactionVisibility"));
            }
            // Loading comes before selecting the mark tool.
            if (_annotateMode)
            {
                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.LoadAnnotations, this));
                SelectMark();
            }
        }
        /// <summary>
        /// A method rather than a property, so callers can query the mode without a binding.
        /// </summary>
        public bool IsInAnnotateMode()
        {
            return _annotateMode;
        }

        /// <summary>
        /// Strings for direct binding to a Visibility; the two are always opposite.
        /// </summary>
        public string AnnotateMode { get { if (_annotateMode) return "Visible"; else return "Collapsed"; } }
        public string NotAnnotateMode { get { if (_annotateMode) return "Collapsed"; else return "Visible"; } }

        /// <summary>
        /// The signature, blackout, whiteout and text tools only publish their action; the control
        /// draws the annotation.
        /// </summary>
        public ICommand SignaturePadCommand { get { return new SimpleDelegateCommand(SignaturePad); } }
        private void SignaturePad()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.SignaturePad, this));
        }

        public ICommand BlackOutCommand { get { return new SimpleDelegateCommand(BlackOut); } }
        private void BlackOut()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.BlackOut, this));
        }
        public ICommand WhiteOutCommand { get { return new SimpleDelegateCommand(WhiteOut); } }
        private void WhiteOut()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.WhiteOut, this));
        }

        public ICommand TextAnnotationCommand { get { return new SimpleDelegateCommand(TextAnnotation); } }
        private void TextAnnotation()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.TextAnnotation, this));
        }

        public ICommand ChangeTextFontCommand { get { return new SimpleDelegateCommand(ChangeTextFont); } }
        public void ChangeTextFont()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ChangeTextFont, this));
        }

        public ICommand EditTextCommand { get { return new SimpleDelegateCommand(() => { EditText(); }); } }
        public void EditText()
        {
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.EditAnnotationText, this));
        }

        /// <summary>
        /// Lists, once, the files in the executable's own folder (top level only) whose names end
        /// in "signature.bmp", such as "ClerkSignature.bmp". The list is cached, so files added
        /// later appear only in a new instance.
        /// </summary>
        public List<String> SignatureFiles
        {
            get
            {
                if (_signatureFiles == null)
                {
                    _signatureFiles = new List<string>();
                    // The folder comes from the running assembly's location, not from the current
                    // working directory.
                    string folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    if (!folder.EndsWith(@"\"))
                        folder += @"\";

                    // Files are matched by the name pattern only; subfolders are not searched.
                    var files = System.IO.Directory.GetFiles(folder, "*signature.bmp", System.IO.SearchOption.TopDirectoryOnly);
                    foreach (string file in files)
                        _signatureFiles.Add(file);
                }
                return _signatureFiles;
            }
        }

        /// <summary>
        /// Reading this triggers the folder scan if SignatureFiles has not been read yet.
        /// </summary>
        public bool SignatureStampVisible { get { return SignatureFiles.Count > 0; } }

        public ICommand ChangeThumbnailStateCommand { get { return new DelegateCommand(ChangeThumbnailState); } }
        /// <summary>
        /// The parameterless form used by the command only toggles.
        /// </summary>
        public void ChangeThumbnailState()
        {
            ChangeThumbnailState(false);
        }
        /// <summary>
        /// forceshow always shows the thumbnails. Otherwise the flag flips. The matching show or
        /// hide action is published after the flag changes.
        /// </summary>
        public void ChangeThumbnailState(Boolean forceshow=false)
        {
            // Calling with true while the thumbnails are visible publishes ShowThumbnails again.
            if (forceshow)
                ThumbnailsVisible = true;
            else
                ThumbnailsVisible = !_thumbnailsVisible;
            if (ThumbnailsVisible)
                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ShowThumbnails, this));
            else
                this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.HideThumbnails, this));

            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowHideThumbText"));
        }
        /// <summary>
        /// Shows the thumbnails without toggling, whatever their state was before.
        /// </summary>
        public void StartShowingThumbnails()
        {
            ThumbnailsVisible = true;
            this.GetEvent<ImageAction>().Publish(ImageViewAction.CreateAction(ImageViewActionEnum.ShowThumbnails, this));
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowHideThumbText"));
        }

        /// <summary>
        /// The setter also notifies ShowHideThumbText, which reads the same field.
        /// </summary>
        public bool ThumbnailsVisible
        {
            get
            {
                return _thumbnailsVisible;
            }
            set
            {
                _thumbnailsVisible = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ThumbnailsVisible"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ShowHideThumbText"));
                }
            }
        }
        /// <summary>
        /// The button label names the action a click will perform.
        /// </summary>
        public String ShowHideThumbText { get { return _thumbnailsVisible ? "Hide Thumbnails" : "Show Thumbnails"; } }

        /// <summary>
        /// Returns true when the user holds noPromtPermission; that case is logged as "Silent Log"
        /// with the same parameters. Otherwise the override window asks for promptPermission, and
        /// the result is true only if the override succeeds. For example, a user with AddImage
        /// appends with no window, and a log entry is written.
        /// </summary>
        private bool HasPermission(RightConstants noPromtPermission, RightConstants promptPermission, String prompt)
        {
            OverrideParams op = new OverrideParams();
            op.Permissions = promptPermission.ToString();
            op.Prompt = prompt;
            // Case and document ids default to 0 when there is no case or the collection is not a
            // Document.
            op.CaseId = Case?.Id ?? 0;
            op.DocumentId = (ImageCollection as Document)?.Id ?? 0;
            op.Extra1 = prompt;
            op.Extra2 = "Imaging";

            // The override window opens only when the user lacks the no-prompt right.
            if (!ServiceAgent.ServiceLocator.PermissionService.DoesHavePermission(noPromtPermission))
            {
                NavigationController.ShowOverrideWindow(op);
                if (!op.OverrideSucceeded)
                    return false;
            }
            else
            {
                // Holders of the right are still logged with the prompt text and "Imaging", so
                // both paths leave a record.
                OverrideViewModel.Log(op, "Silent Log"); ;
            }

            return true;

        }

    }
}
