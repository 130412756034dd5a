/*
 * Wraps a delegate in a WPF ICommand. Its CanExecute test is re-evaluated whenever WPF's
 * CommandManager suggests a requery.
 */
using System;
using System.Windows.Input;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// Command over a delegate, with an optional CanExecute test that WPF re-queries.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// A parameterless action is wrapped so that it ignores the command parameter.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute = null) : this(o => execute(), canExecute)
        {
        }

        public DelegateCommand(Action<object> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A command without a test can always run.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // The event is forwarded to CommandManager.RequerySuggested. WPF therefore re-asks
            // CanExecute after input and focus changes, with no call needed from the command.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
