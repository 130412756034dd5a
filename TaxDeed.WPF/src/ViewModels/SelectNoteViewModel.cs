/*
 * View model for picking a note type, reporting the choice through a SelectNoteParms object shared
 * with the caller. Setting Parms raises a refresh of NoteTypes, which is built on first read from
 * Singleton.NoteTypes sorted by description, with a "{Free Form}" entry placed first. Succeed
 * requires a selection and copies it into Parms with NoteSet set to true. Fail clears both values
 * before closing.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TaxDeed.Domain.Entities;
using static TaxDeed.Domain.Entities.Setting;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.ViewModels
{
    public class SelectNoteViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private SelectNoteParms _parms;
        private Retriever _retriever;
        public event PropertyChangedEventHandler PropertyChanged;

        public SelectNoteParms Parms
        {
            get { return _parms; }
            set
            {
                _parms = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                // NoteTypes is raised here because its getter gives null until Parms is set.
                PropertyChanged(this, new PropertyChangedEventArgs("NoteTypes"));
            }
        }

        /// <summary>
        /// Created on first read from every setting the setting service returns, then reused.
        /// </summary>
        private Retriever Setting
        {
            get { return _retriever ?? (_retriever = new Retriever(ServiceAgent.ServiceLocator.SettingService.GetAll())); }
        }

        private ObservableCollection<NoteType> _NoteTypes;

        public ObservableCollection<NoteType> NoteTypes
        {
            get
            {
                // Before Parms is set the getter returns null; once the list is built, the same
                // list is reused even if Parms changes.
                if (_NoteTypes == null && this.Parms != null)
                {
                    _NoteTypes = new ObservableCollection<NoteType>(Singleton.NoteTypes.OrderBy(t => t.Description));
                    // The free-form entry is a new NoteType with only a description, so its other
                    // properties keep their defaults; inserting it at index 0 keeps it ahead of
                    // the sorted types.
                    _NoteTypes.Insert(0, new NoteType { Description = "{Free Form}" });
                }
                return _NoteTypes;
            }
            set
            {
                _NoteTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("NoteTypes"));
            }
        }

        private NoteType _selectedNoteType;

        public NoteType SelectedNoteType
        {
            get { return _selectedNoteType; }
            set
            {
                _selectedNoteType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedNoteType"));
            }
        }

        public ICommand SucceedCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Succeed);
            }
        }

        private void Succeed()
        {
            if (SelectedNoteType == null)
            {
                _messageBoxService.Show("Note Not Selected", "Select Note");
                return;
            }
            Parms.NoteSet = true;
            Parms.NoteType = SelectedNoteType;
            NavigationController.CloseSelectNoteWindow();
        }

        public ICommand FailCommand
        {
            get
            {
                return new SimpleDelegateCommand(this.Fail);
            }
        }

        private void Fail()
        {
            Parms.NoteSet = false;
            Parms.NoteType = null;
            NavigationController.CloseSelectNoteWindow();
        }
    }
}
