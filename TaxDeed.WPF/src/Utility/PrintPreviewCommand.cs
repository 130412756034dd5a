using System;
using System.Windows.Input;
using TaxDeed.WPF.ViewModels.Admin;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// A <see cref="ICommand"/> which can display a print preview.
    /// </summary>
    public class PrintPreviewCommand : ICommand
    {
        /// <summary>
        /// The model that builds the preview. Execute hands the call on to it.
        /// </summary>
        private readonly PrintAndPrintPreviewModel model;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreviewCommand"/> class.
        /// </summary>
        /// <param name="model">The model from which to take data.</param>
        public PrintPreviewCommand(PrintAndPrintPreviewModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        /// <summary>
        /// Determines whether the command can execute.
        /// </summary>
        /// <param name="parameter">Ignored.</param>
        /// <returns>
        /// True if the print preview command can execute, false otherwirse.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Always executable. CanExecuteChanged is never raised, so bound controls are never
            // disabled by this command.
            return true;
        }

        /// <summary>
        /// Raised when the print preview command can no longer execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Creates the document preview from the underlying model.
        /// </summary>
        /// <param name="parameter">Ignored.</param>
        public void Execute(object parameter)
        {
            // The command parameter is passed to the model unchanged.
            this.model.PrintPreview(parameter);
        }
        #endregion
    }
}
