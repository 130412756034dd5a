/*
 * Lets a report source be bound in XAML to a Crystal Reports WPF viewer through an attached
 * property. Whenever the property changes on a CrystalReportsViewer, the callback hands the new
 * value to the viewer core, patches a private tooltip field by reflection, hides several toolbar
 * buttons and gives the viewer keyboard focus. On any other target the value is stored and nothing
 * more happens.
 */
using System;
using System.Reflection;
using System.Windows;
using SAPBusinessObjects.WPF.Viewer;
namespace TaxDeed.WPF.Utility
{
    public static class ReportSourceBehaviour
    {
        /// <summary>
        /// Defaults to null; the callback runs only when the value actually changes, so setting the
        /// same source again does not repeat the setup.
        /// </summary>
        public static readonly DependencyProperty ReportSourceProperty =
            DependencyProperty.RegisterAttached(
              "ReportSource",
              typeof(object),
              typeof(ReportSourceBehaviour),
              new PropertyMetadata(new PropertyChangedCallback(ReportSourceChanged)),
              null);

        private static void ReportSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CrystalReportsViewer crystalReportsViewer)
            {
                crystalReportsViewer.ViewerCore.ReportSource = e.NewValue;


                // This code has no real use, but it will fix the tooltip error
                Type documentViewType = typeof(DocumentView);
                // Each reflected field is looked up by name and checked for null, so if the viewer
                // library lacks either field the patch is skipped while the source is still set.
                FieldInfo tooltipField = documentViewType.GetField("m_tooltip", BindingFlags.NonPublic | BindingFlags.Instance);
                if (tooltipField != null)
                {

                    Type viewerCoreType = typeof(ViewerCore);
                    FieldInfo reportAlbumField = viewerCoreType.GetField("reportAlbum", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (reportAlbumField != null)
                    {

                        if (crystalReportsViewer.ViewerCore.ViewCount > 0)
                        {


                            // Only the first report view is patched, and only while its tooltip
                            // field is still null.
                            DocumentView documentView = ((ReportAlbum)reportAlbumField.GetValue(crystalReportsViewer.ViewerCore)).ReportViews[0];
                            if (tooltipField.GetValue(documentView) == null)
                            {

                                tooltipField.SetValue(documentView, new System.Windows.Controls.ToolTip());

                            }

                        }

                    }

                }
            // These toolbar settings are applied again on every source change.
            crystalReportsViewer.ShowOpenFileButton = false;
            crystalReportsViewer.ToggleSidePanel = Constants.SidePanelKind.Select;
            crystalReportsViewer.ShowRefreshButton = false;
            crystalReportsViewer.ShowCopyButton = false;
            crystalReportsViewer.ShowLogo = false; //Sapbusinessobject's add
            crystalReportsViewer.ShowToggleSidePanelButton = false;

            //added 20190820 to allow the use of the space key on the page down button
            crystalReportsViewer.Focusable = true;
            crystalReportsViewer.Focus();
        }
    }

        public static void SetReportSource(DependencyObject target, object value)
        {
            target.SetValue(ReportSourceProperty, value);
        }

        public static object GetReportSource(DependencyObject target)
        {
            return target.GetValue(ReportSourceProperty);
        }
    }
}
