/*
 * Wraps a delegate as an ICommand that is always enabled. Each constructor stores one delegate;
 * Execute runs the parameterless one when it was given, and otherwise passes the command parameter
 * to the other.
 */
using System;
using System.Windows.Input;

namespace TaxDeed.WPF.Utility
{
    public class SimpleDelegateCommand : ICommand
    {
        Action<object> _executeDelegateParam;
        Action _executeDelegate;

        public SimpleDelegateCommand(Action executeDelegate)
        {
            _executeDelegate = executeDelegate;
        }

        public SimpleDelegateCommand(Action<object> executeDelegate)
        {
            _executeDelegateParam = executeDelegate;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            if (this._executeDelegate == null)
                this._executeDelegateParam.Invoke(parameter);
            else
                this._executeDelegate.Invoke();
        }

        /// <summary>
        /// Always true, so controls bound to this command are never disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
