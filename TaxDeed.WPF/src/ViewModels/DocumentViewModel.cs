/*
 * Backs a read-only viewer for a case's documents. Assigning Parms copies its case and then its
 * selected document. The SelectedDocument setter calls Singleton.SetRequiresRedactionOnDocument on
 * the new value and pushes the effective selection into a lazily created ImageViewModel, falling
 * back to the case's first document. CancelCommand closes the window, passing ShowSelected along.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ImageViewer;
using TaxDeed.WPF.Utility;
using System.Windows;
using System.Windows.Controls;


namespace TaxDeed.WPF.ViewModels
{
    #region ViewModel
    public class DocumentViewModel : WPF.Utility.ViewModelBase, INotifyPropertyChanged
    {
        private DocumentParms _parms;
        private Case _caseItem;
        private Document _selectedDocument;
        private TaxDeed.WPF.ImageViewer.ImageViewModel _imageViewModel = null;

        // This is a interface implementation
        public event PropertyChangedEventHandler PropertyChanged;

        public DocumentParms Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                }
                // Parms must not be null. The case is set before the document because the document
                // setter notifies only when a case is present, and its fallback reads
                // CaseItem.Documents.
                CaseItem = _parms.CaseItem;
                SelectedDocument = _parms.SelectedDocument;
            }
        }

        public Case CaseItem
        {
            get { return _caseItem; }
            set
            {
                _caseItem = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CaseItem"));
                }
            }
        }

        public Document SelectedDocument
        {
            get
            {
                // The fallback goes through the setter. Setting null leads ImageCollection to read
                // this getter, which assigns the first document; that inner setter finds it
                // non-null and stops, so the recursion ends after one level. With no documents the
                // image viewer gets null.
                if (_selectedDocument == null && CaseItem != null && CaseItem.Documents != null && CaseItem.Documents.Count > 0)
                {
                    SelectedDocument = CaseItem.Documents.ElementAt(0);
                }
                return _selectedDocument;
            }

            set
            {
                _selectedDocument = value;
                Singleton.SetRequiresRedactionOnDocument(_selectedDocument);
                // This is a triggering event for the viewmodel
                if (PropertyChanged != null && CaseItem != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocument"));
                }
                // The image viewer is created if needed and always shows the current selection, the
                // case's first document when none is given.
                ImageViewModel.ImageCollection = SelectedDocument;

            }
        }

        public ImageViewModel ImageViewModel
        {
            get {
                if (_imageViewModel == null)
                {
                    _imageViewModel = new ImageViewModel();
                }
                // Both flags are applied on every read, so a viewer assigned through the setter is
                // also made read-only with ShowPrintExportCog on.
                _imageViewModel.ReadOnly = true;
                _imageViewModel.ShowPrintExportCog = true;
                return _imageViewModel; }
            set
            {
                _imageViewModel = value;
                // This is a triggering event for the viewmodel
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImageViewModel"));
                }
            }
        }

        #region Commands
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        private void Cancel()
        {
            NavigationController.CloseDocumentWindow(Parms.ShowSelected);
        }

        #endregion Commands
    }

    public class DocumentParms
    {
        public Case CaseItem { get; set; }
        public Document SelectedDocument { get; set; }
        public bool CanEditSelected { get; set; }
        public bool ShowSelected { get; set; }
        /// <summary>
        /// Inverse of ShowSelected for bindings that need the opposite flag.
        /// </summary>
        public bool NotShowSelected { get { return !ShowSelected; } }
    }

    #endregion ViewModel
}
