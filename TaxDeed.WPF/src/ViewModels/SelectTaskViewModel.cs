/*
 * A dialog view model that lets the user pick a task type and reports the choice back through a
 * shared SelectTaskParms object instead of a return value. The task type list is built lazily on
 * its first read after Parms is set. It is sorted by description, and a free-form entry is added
 * at the top when a setting allows it. Setting Parms raises change notifications for both Parms
 * and TaskTypes, so bound controls read the list again. Succeed and Fail write the outcome into
 * Parms and close the window, so whoever holds the same Parms instance can read the result.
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
    public class SelectTaskViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private SelectTaskParms _parms;

        public event PropertyChangedEventHandler PropertyChanged;

        private Retriever _retriever;

        public SelectTaskParms Parms
        {
            get
            {
                return _parms;
            }
            set
            {
                _parms = value;
                PropertyChanged(this, new PropertyChangedEventArgs("Parms"));
                // TaskTypes returns null until Parms is assigned, so this notification makes
                // bindings read the list again now that it can be built.
                PropertyChanged(this, new PropertyChangedEventArgs("TaskTypes"));
            }
        }

        /// <summary>
        /// Loads all settings through the service on first use and caches the retriever in
        /// _retriever, so later reads make no further service call.
        /// </summary>
        private Retriever Setting
        {
            get
            {
                if (_retriever == null)
                {
                    _retriever = new Retriever(ServiceLocator.SettingService.GetAll());
                }
                return _retriever;
            }
        }

        private ObservableCollection<TaskType> _taskTypes;
        public ObservableCollection<TaskType> TaskTypes
        {
            get
            {
                // The list is built once, and only after Parms is assigned; before that this
                // getter returns null. Assigning through the setter replaces the cached list.
                if (_taskTypes == null && Parms != null)
                {
                    _taskTypes = new ObservableCollection<TaskType>(Singleton.TaskTypes.OrderBy(t => t.Description));
                    if (Setting.GetAllowFreeFormTasks())
                    {
                        // The free-form entry is a TaskType with only its Description set.
                        // Inserting it at index 0 places it ahead of the sorted entries, and
                        // choosing it passes this placeholder object back in Parms.
                        var ft = new TaskType
                        {
                            Description = "{Free Form}"
                        };
                        _taskTypes.Insert(0, ft);                        
                    }
                }
                return _taskTypes;
            }
            set
            {
                _taskTypes = value;
                PropertyChanged(this, new PropertyChangedEventArgs("TaskTypes"));
            }
        }

        private TaskType _selectedTaskType;
        public TaskType SelectedTaskType
        {
            get { return _selectedTaskType; }
            set
            {
                _selectedTaskType = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedTaskType"));
            }
        }

        public ICommand SucceedCommand { get { return new SimpleDelegateCommand(Succeed); } }
        private void Succeed()
        {
            // With no selection the dialog stays open and Parms is left untouched.
            if (SelectedTaskType == null)
            {
                _messageBoxService.Show("Task Not Selected", "Select Task");
                return;
            }
            Parms.TaskSet = true;
            Parms.TaskType = SelectedTaskType;
            NavigationController.CloseSelectTaskWindow();
        }

        public ICommand FailCommand { get { return new SimpleDelegateCommand(Fail); } }
        private void Fail()
        {
            // Clearing TaskType as well means an earlier choice stored in the same Parms does not
            // survive a cancel.
            Parms.TaskSet = false;
            Parms.TaskType = null;
            NavigationController.CloseSelectTaskWindow();
        }
    }

    public class SelectTaskParms
    {
        public TaskType TaskType { get; set; }
        public bool TaskSet { get; set; }
    }
}
