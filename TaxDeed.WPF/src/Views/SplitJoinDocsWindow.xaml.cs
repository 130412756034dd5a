/*
 * Opens a window showing two image view models side by side. On load it copies the main window's
 * bounds and maximised state and starts thumbnails in both view models. The last constructed
 * window is kept in a static field that GetInstance returns.
 */
using System.ComponentModel;
using TaxDeed.WPF.ViewModels;

namespace TaxDeed.WPF.Views
{
	/// <summary>
	/// Interaction logic for SplitJoinDocsWindow.xaml
	/// </summary>
	public partial class SplitJoinDocsWindow
	{
		private static SplitJoinDocsWindow _this;

		public SplitJoinDocsWindow()
		{
			_this = this;
			InitializeComponent();
		}

		public static SplitJoinDocsWindow GetInstance()
		{
			return _this;
		}

		public void SavePosition()
		{
		}

		private bool IsVisibleOnAnyScreen(System.Drawing.Rectangle rect)
		{
			foreach (var screen in System.Windows.Forms.Screen.AllScreens)
			{
				if (screen.WorkingArea.IntersectsWith(rect))
				{
					return true;
				}
			}
			return false;
		}

		public void LoadPosition()
		{
		}

		public void ShowThumbnails()
		{
			// Assumes DataContext is a SplitJoinDocsViewModel; both image view models start
			// loading thumbnails.
			var vm = DataContext as SplitJoinDocsViewModel;
			vm.ImageViewModel.StartShowingThumbnails();
		    vm.ImageViewModel2.StartShowingThumbnails();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			SavePosition();
			// Lets NavigationController drop its window reference, as DocumentWindow does when
			// closing.
			NavigationController.NullDocumentWindow();
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// Matches the main window's position and size so this window opens over it.
			Top = MainWindow.GetInstance().Top;
			Left = MainWindow.GetInstance().Left;
			Width = MainWindow.GetInstance().Width;
			Height = MainWindow.GetInstance().Height;
			if (MainWindow.GetInstance().WindowState == System.Windows.WindowState.Maximized)
			{
				WindowState = System.Windows.WindowState.Maximized;
			}

			ShowThumbnails();
		}
	}
}
