/*
 * Asks the user how a file, or several files for a task call, should be saved and whether to
 * isolate the workstation, then reports the choice to the owning ChatDevice. Each button sends one
 * DeviceCommand through MainWindow_Saving and closes the dialog. Closing without a button reports
 * CANCEL, so the device gets one answer per dialog.
 */
namespace App.Firewall
{
    using System;
    using FirstFloor.ModernUI.Windows.Controls;
    using System.Windows.Controls;

    internal sealed partial class SaveFileDialog : ModernDialog
    {
		ChatDevice deviceSender;
        bool isTaskCall;
        /// <summary>
        /// Set by every button handler before Close, because Close raises Closed, whose handler
        /// would otherwise send a second CANCEL.
        /// </summary>
        bool commandSent;

		public SaveFileDialog()
		{
			InitializeComponent();
			commandSent = false;
		}

		public SaveFileDialog(ChatDevice sender, bool isTaskCall, string filename, bool canIsolate)
		{
			InitializeComponent();
			commandSent = false;
			deviceSender = sender;
			this.isTaskCall = isTaskCall;
			// Owner ties the dialog to the device's window so it stays over that window.
			Owner = (System.Windows.Window)deviceSender.DeviceWindow;
			if (!this.isTaskCall)
			{
				MessageText.Text = @"Do you want to Save File `" + filename + @"`" + Environment.NewLine + @"and Isolate the workstation?";
			}
			else
			{
				MessageText.Text = @"Do you want to Save File(s) `" + filename + @"`" + Environment.NewLine + @"and Isolate the workstation?";
			}
			// When canIsolate is false, both buttons stay disabled and the user can pick only the
			// remaining choices.
			PrimaryButton.IsEnabled = canIsolate;
			SecondaryButton.IsEnabled = canIsolate;
		}

		private void BtnSave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnSaveIsolate_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE_ISOLATE, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnSaveNotIsolate_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE_NOT_ISOLATE, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnSaveAll_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE_ALL, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnSaveAllIsolate_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE_ALL_ISOLATE, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnSaveAllNotIsolate_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.SAVE_ALL_NOT_ISOLATE, isTaskCall);
			commandSent = true;
			Close();
		}

		private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.CANCEL, isTaskCall);
			commandSent = true;
			Close();
		}

		private void SaveFileDialog_Closed(object sender, EventArgs e)
		{
			// Reached when the window is closed some other way, such as the title bar close
			// button; commandSent keeps this from repeating a command already sent.
			if (!commandSent)
			{
				deviceSender.MainWindow_Saving(ChatDevice.DeviceCommand.CANCEL, isTaskCall);
			}
		}
    }
}
