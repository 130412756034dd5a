using Microsoft.Practices.Prism.Events;
using TaxDeed.WPF.Utility;

namespace TaxDeed.WPF.Events
{
    public class ControlFocus : CompositePresentationEvent<ControlFocusAction>
    {
    }

    public class ControlFocusAction
    {
        //this will be used to valid that control is where in the right view model
        public ViewModelBase VM { get; set; }
        public ControlFocusEnum FocusItem { get; set; }
        /// <summary>
        /// Pairs the focus target with the view model that should act on it.
        /// </summary>
        public static ControlFocusAction CreateControlFocus(ControlFocusEnum focusItem, ViewModelBase vm)
        {
            var cfAction = new ControlFocusAction();
            cfAction.FocusItem = focusItem;
            cfAction.VM = vm;
            return cfAction;
        }
    }
}
