using System;
using System.Windows.Input;
using TaxDeed.WPF.ViewModels.Admin;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// A <see cref="ICommand"/> which can print.
    /// </summary>
    public class PrintCommand : ICommand
    {
        /// <summary>
        /// The model that does the printing. Execute hands the call on to it.
        /// </summary>
        private readonly PrintAndPrintPreviewModel model;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintCommand"/> class.
        /// </summary>
        /// <param name="model">The model from which to take data.</param>
        public PrintCommand(PrintAndPrintPreviewModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        /// <summary>
        /// Determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">Ignored.</param>
        /// <returns>
        /// True if the print command can execute, false otherwirse.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Always executable. CanExecuteChanged is never raised, so bound controls stay
            // enabled.
            return true;
        }

        /// <summary>
        /// Raised when the print command can no longer execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Prints the data using the underlying model.
        /// </summary>
        /// <param name="parameter">Ignored.</param>
        public void Execute(object parameter)
        {
            // The command parameter is passed to the model unchanged.
            this.model.Print(parameter);
        }
        #endregion
    }
}
