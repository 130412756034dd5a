/*
 * Hosts the main window: the constructor stores the instance in a static field for GetInstance,
 * and on load the window restores its saved position and size and opens the home workspace. On
 * closing it saves its position to the user settings, closes the document window and runs the view
 * model's closing command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unity;
using TaxDeed.ServiceAgent;
using TaxDeed.WPF.ClientServices.ServiceLocator;
using System.Windows.Ink;
using TaxDeed.WPF.Properties;
using Telerik.Windows.Controls;
using TaxDeed.Domain.Entities;
using TaxDeed.WPF.ClientServices.Container;

namespace TaxDeed.WPF
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Holds the most recently constructed window; GetInstance returns null until one has been
		/// built.
		/// </summary>
		static MainWindow _this;

		public MainWindow()
		{
			_this = this;
			InitializeComponent();
			this.Title = "TaxSmart " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}

		public static MainWindow GetInstance()
		{
			return _this;
		}

		/// <summary>
		/// gridsize follows the window's actual width on resizes and on state changes such as
		/// maximising.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.gridsize.Width = this.ActualWidth;
		}
		private void Window_StateChanged(object sender, EventArgs e)
		{
			this.gridsize.Width = this.ActualWidth;
		}

		/// <summary>
		/// A value of -1 in any of the four settings means no saved position, so the XAML defaults
		/// stay. The saved rectangle is applied only if it overlaps some screen's working area, so
		/// bounds saved on a monitor that is gone are ignored; maximised state is restored only in
		/// that case.
		/// </summary>
		public void InitSize()
		{
			if (TaxDeed.WPF.Properties.Settings.Default.MainWindowTop != -1 &&
				TaxDeed.WPF.Properties.Settings.Default.MainWindowLeft != -1 &&
				TaxDeed.WPF.Properties.Settings.Default.MainWindowWidth != -1 &&
				TaxDeed.WPF.Properties.Settings.Default.MainWindowHeight != -1)
			{
				if (IsVisibleOnAnyScreen(new System.Drawing.Rectangle { X = (int)TaxDeed.WPF.Properties.Settings.Default.MainWindowLeft, Y = (int)TaxDeed.WPF.Properties.Settings.Default.MainWindowTop, Width = (int)Settings.Default.MainWindowWidth, Height = (int)Settings.Default.MainWindowHeight }))
				{
					this.Top = Settings.Default.MainWindowTop;
					this.Left = Settings.Default.MainWindowLeft;
					this.Width = Settings.Default.MainWindowWidth;
					this.Height = Settings.Default.MainWindowHeight;
					if (TaxDeed.WPF.Properties.Settings.Default.MainWindowMaximised)
						this.WindowState = WindowState.Maximized;
				}
			}
		}
		private bool IsVisibleOnAnyScreen(System.Drawing.Rectangle rect)
		{
			foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
			{
				if (screen.WorkingArea.IntersectsWith(rect))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Settings.Save persists these values; App.SaveStorage also writes them to isolated
		/// storage on exit.
		/// </summary>
		public void SavePosition()
		{
			TaxDeed.WPF.Properties.Settings.Default.MainWindowTop = this.Top;
			TaxDeed.WPF.Properties.Settings.Default.MainWindowLeft = this.Left;
			TaxDeed.WPF.Properties.Settings.Default.MainWindowWidth = this.Width;
			TaxDeed.WPF.Properties.Settings.Default.MainWindowHeight = this.Height;
			TaxDeed.WPF.Properties.Settings.Default.MainWindowMaximised = this.WindowState == WindowState.Maximized;
			TaxDeed.WPF.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Position is saved before the document window closes and the view model's closing command
		/// runs.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SavePosition();
			NavigationController.CloseDocumentWindow(false);
			((ViewModels.MainViewModel)DataContext).ClosingCommand.Execute(null);
		}
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			InitSize();
			NavigationController.NavigateToWorkspace(Views.Workspace.Home);
		}
	}
}
