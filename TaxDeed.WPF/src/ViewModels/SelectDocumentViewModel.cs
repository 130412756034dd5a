/*
 * Backs a dialog where the user picks a document type. The caller hands in a SelectDocumentParms,
 * and the view model records either the choice or a cancellation in it before asking
 * NavigationController to close the window. The type list is built lazily on first read once Parms
 * is set. Setting Parms raises DocumentTypes so the view reads the list again after the parameters
 * arrive.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TaxDeed.Domain.Entities;
using TaxDeed.ServiceAgent;
using System.Windows.Input;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectDocumentViewModel : ViewModelBase, INotifyPropertyChanged
    {

        private SelectDocumentParms _parms;
        /// <summary>
        /// Built on first use by the Setting property and kept for the life of the view model.
        /// </summary>
        private TaxDeed.Domain.Entities.Setting.Retriever _retriever;
        private ObservableCollection<DocumentType> _DocumentTypes;
        private DocumentType _selectedDocumentType;

        public event PropertyChangedEventHandler PropertyChanged;

        public SelectDocumentParms Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentTypes"));
            }
        }

        /// <summary>
        /// Loads all settings from the service once, wraps them in the retriever and caches it, so
        /// later reads make no service call.
        /// </summary>
        private TaxDeed.Domain.Entities.Setting.Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Domain.Entities.Setting.Retriever(ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }

        public ObservableCollection<DocumentType> DocumentTypes
        {
            get
            {
                // Returns null while Parms is unset. Once built, the list is cached and is not
                // rebuilt if Parms is replaced later.
                if (_DocumentTypes == null && Parms != null)
                {
                    _DocumentTypes = new ObservableCollection<DocumentType>(
                       ServiceLocator.DocumentTypeService.GetAll()
                       .Where(t => t.Active.GetValueOrDefault())
                       .OrderBy(t => t.Description));
                    if (Setting.GetAllowFreeFormDocuments())
		            {
                        // The placeholder sits ahead of the sorted types and has only Description
                        // set, so a caller receiving it as the chosen DocumentType gets default
                        // values in every other field.
                        _DocumentTypes.Insert(0,new Domain.Entities.DocumentType{ Description = "{Free Form}"});
		            }
                }

                return _DocumentTypes;
            }
            set
            {
                _DocumentTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("DocumentTypes"));
            }
        }

        public DocumentType SelectedDocumentType
        {
            get
            {
                return _selectedDocumentType;
            }
            set
            {
                _selectedDocumentType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDocumentType"));
            }
        }

        public ICommand SucceedCommand
        {
            get { return new SimpleDelegateCommand(Succeed); }
        }
        private void Succeed()
        {
            if (SelectedDocumentType == null)
            {
                _messageBoxService.Show("Document Not Selected", "Select Document");
                return;
            }

            // The caller reads DocumentSet to tell a confirmed choice from a cancel, since Fail
            // clears both fields.
            Parms.DocumentSet = true;
            Parms.DocumentType = SelectedDocumentType;

            NavigationController.CloseSelectDocumentWindow();
        }

        public ICommand FailCommand
        {
            get { return new SimpleDelegateCommand(Fail); }
        }
        private void Fail()
        {
            Parms.DocumentSet = false;
            Parms.DocumentType = null;
            NavigationController.CloseSelectDocumentWindow();
        }


    }

    /// <summary>
    /// Serves as input and output at once: the caller creates it, the dialog writes DocumentSet and
    /// DocumentType into it, and the caller reads them after the window closes.
    /// </summary>
    public class SelectDocumentParms
    {
        public DocumentType DocumentType { get; set; }
        public bool DocumentSet { get; set; }

    }

}
