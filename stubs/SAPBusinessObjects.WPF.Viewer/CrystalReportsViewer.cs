// Stand-in for the Crystal Reports WPF viewer (SAPBusinessObjects.WPF.Viewer), a report renderer: a plain
// WPF control that holds the report source and page numbers; it draws no pages, and export needs the
// renderer, which is not here, and says so.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SAPBusinessObjects.WPF.Viewer
{
    public static class Constants
    {
        public enum SidePanelKind { Select }
    }

    public class DocumentView : Control
    {
        private ToolTip m_tooltip;
    }

    public class ReportAlbum
    {
        public List<DocumentView> ReportViews { get; } = new List<DocumentView>();
    }

    public class ViewerCore : Control
    {
        private ReportAlbum reportAlbum = new ReportAlbum();

        public static readonly DependencyProperty TotalPageNumberProperty =
            DependencyProperty.Register("TotalPageNumber", typeof(int), typeof(ViewerCore));

        private static readonly DependencyProperty CurrentPageNumberProperty =
            DependencyProperty.Register("CurrentPageNumber", typeof(int), typeof(ViewerCore));

        public int TotalPageNumber => (int)GetValue(TotalPageNumberProperty);

        public int CurrentPageNumber => (int)GetValue(CurrentPageNumberProperty);

        public object ReportSource { get; set; }

        public int ViewCount => reportAlbum.ReportViews.Count;

        public void ShowFirstPage() => ShowNthPage(1);
        public void ShowLastPage() => ShowNthPage(TotalPageNumber);
        public void ShowNextPage() => ShowNthPage(CurrentPageNumber + 1);
        public void ShowPreviousPage() => ShowNthPage(CurrentPageNumber - 1);

        /// <summary>
        /// TotalPageNumber is never set in this stub, so it stays 0 and every page number is
        /// refused; the real viewer moves to that page.
        /// </summary>
        public void ShowNthPage(int pageNumber)
        {
            if (pageNumber >= 1 && pageNumber <= TotalPageNumber) SetValue(CurrentPageNumberProperty, pageNumber);
        }

        public void ExportReport() => throw new NotSupportedException("The Crystal Reports renderer is not installed on this machine.");
    }

    public class CrystalReportsViewer : Control
    {
        public ViewerCore ViewerCore { get; } = new ViewerCore();
        public Window Owner { get; set; }
        public bool ShowOpenFileButton { get; set; }
        public Constants.SidePanelKind ToggleSidePanel { get; set; }
        public bool ShowRefreshButton { get; set; }
        public bool ShowCopyButton { get; set; }
        public bool ShowLogo { get; set; }
        public bool ShowToggleSidePanelButton { get; set; }
    }
}
