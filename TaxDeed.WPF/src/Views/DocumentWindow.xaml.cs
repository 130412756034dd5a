/*
 * Hosts document images for the current case. It saves its bounds and maximised state to user
 * settings when closing and restores them through LoadPosition. The thumbnail and selection calls
 * are passed on to the image view model of the DocumentViewModel set as DataContext.
 */
using System.ComponentModel;
using System.Windows;

namespace TaxDeed.WPF.Views
{
	/// <summary>
	/// Interaction logic for DocumentWindow.xaml
	/// </summary>
	public partial class DocumentWindow : Window
	{
		public DocumentWindow()
		{
			InitializeComponent();
		}

		public void SavePosition()
		{
			Properties.Settings.Default.DocImageWindowTop = Top;
			Properties.Settings.Default.DocImageWindowLeft = Left;
			Properties.Settings.Default.DocImageWindowWidth = Width;
			Properties.Settings.Default.DocImageWindowHeight = Height;
			Properties.Settings.Default.DocImageWindowMaximised = WindowState == WindowState.Maximized;
			// Persists the settings so the position carries over to the next run.
			Properties.Settings.Default.Save();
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
			// A value of -1 in any setting means no position was saved. The saved rectangle must
			// also overlap some screen's working area, so that the window doesn't open out of
			// sight when the screens have changed.
			if (Properties.Settings.Default.DocImageWindowTop != -1
			    && Properties.Settings.Default.DocImageWindowLeft != -1
			    && Properties.Settings.Default.DocImageWindowWidth != -1
			    && Properties.Settings.Default.DocImageWindowHeight != -1
			    && IsVisibleOnAnyScreen(new System.Drawing.Rectangle((int) Properties.Settings.Default.DocImageWindowLeft, (int) Properties.Settings.Default.DocImageWindowTop, (int) Properties.Settings.Default.DocImageWindowWidth, (int) Properties.Settings.Default.DocImageWindowHeight)))
			{
				Top = Properties.Settings.Default.DocImageWindowTop;
				Left = Properties.Settings.Default.DocImageWindowLeft;
				Width = Properties.Settings.Default.DocImageWindowWidth;
				Height = Properties.Settings.Default.DocImageWindowHeight;
				if (Properties.Settings.Default.DocImageWindowMaximised)
				{
					WindowState = WindowState.Maximized;
				}
			}
		}

		public void ShowThumbnails()
		{
			// Assumes DataContext is a DocumentViewModel; any other value makes vm null.
			var vm = DataContext as ViewModels.DocumentViewModel;
			vm.ImageViewModel.StartShowingThumbnails();
		}

		public void ShowSelected(bool value,bool editable)
		{
			var vm = DataContext as ViewModels.DocumentViewModel;
			vm.ImageViewModel.ShowSelected = value;
			vm.ImageViewModel.CanEditSelected = editable;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			SavePosition();
			// Lets NavigationController drop its reference to the closing window.
			NavigationController.NullDocumentWindow();
		}

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			var vm = DataContext as ViewModels.DocumentViewModel;
			Title = string.Format("Document Images for {0} ", Singleton.Setting.CaseNumberLabel) + vm.Parms.CaseItem.CaseNumber;
		}
	}
}
