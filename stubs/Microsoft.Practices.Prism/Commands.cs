// Stand-in for Prism's commands namespace (Microsoft.Practices.Prism.Commands): the client imports it but
// uses its own DelegateCommand (TaxDeed.WPF.Utility), so it calls nothing here.
namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand
    {
    }
}
