using System;
using System.Windows;
using ImageGear.Evaluation;

namespace TaxDeed.WPF.Utility
{
    /// <summary>
    /// Imaging licence steps that the log-on box starts for the user names evallicense,
    /// manuallicense and autolicense. Each hands on to the imaging library's licensing and shows
    /// its answer; nothing here makes a licence of its own.
    /// </summary>
    public static class ImagingLicenseManager
    {
        public static void EvalLicense()
        {
            Run(ImGearEvaluationManager.Initialize);
        }

        public static void ManualLicense()
        {
            Run(((App)System.Windows.Application.Current).UseDeploymentLicense);
        }

        public static void AutoLicense()
        {
            Run(((App)System.Windows.Application.Current).InitImGear);
        }

        private static void Run(Action step)
        {
            try
            {
                step();
                MessageBox.Show("Imaging licence step done.", "Imaging Licence");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Imaging Licence");
            }
        }
    }
}
