/*
 * Lets the user browse files in a list and works on whatever IFileBrowser is in its DataContext.
 * Keyboard shortcuts, double-click or Enter, delete, rename, new-folder and copy-to-partner
 * actions check that browser's commands and, where needed, ask the user first. Confirmation and
 * input dialogs are owned by Device.DeviceWindow, so Device must be set before those actions run.
 * On load it gives a DeviceModel or a FileExplorer a callback that refreshes the list. Typing
 * letters selects the first entry whose display name starts with the keys typed in quick
 * succession.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for FileManagerTreeViewControl.xaml
    /// </summary>
    internal sealed partial class FileManagerTreeViewControl : System.Windows.Controls.UserControl
    {
        DeviceModel device;
        /// <summary>
        /// Tick count of the previous type-ahead key press; null until the first key arrives.
        /// </summary>
        int? lastKeyTick;
        /// <summary>
        /// Characters typed so far for type-ahead; cleared after a pause longer than 850 ms.
        /// </summary>
        string typedPrefix = string.Empty;

        public FileManagerTreeViewControl()
        {
            InitializeComponent();
            InitTreeViewControl();
        }

        //----------------------------------------------------------------------

        private void InitTreeViewControl()
        {
            // Each gesture calls an event handler directly with null arguments; those handlers
            // read only the DataContext and the list selection, not their parameters.
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o => OnGotoTarget(null, null), o => true), new KeyGesture(Key.F2)));
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o => OnDeleteFile(null, null), o => true), new KeyGesture(Key.Delete)));
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o => OpenEditHandler(null, null), o => true), new KeyGesture(Key.Return)));
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o =>
            {
                // Backspace moves up one level only when the DataContext is an IFileBrowser;
                // otherwise the key does nothing.
                IFileBrowser vm = DataContext as IFileBrowser;
                if (vm != null)
                    vm.NavigateUp();
            }, o => true), new KeyGesture(Key.Back)));
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o => OnNavigateHome(null, null), o => true), new KeyGesture(Key.F5)));
            // Ctrl+Shift+N opens the new-folder prompt; the prompt itself checks
            // NewFolderCommand.CanExecute before showing.
            fileList.InputBindings.Add(new InputBinding(new RelayCommand(o => OnShowNewFolderDialog(null, null)), new KeyGesture(Key.N, ModifierKeys.Control | ModifierKeys.Shift)));
        }

        //----------------------------------------------------------------------

        public void SetStatus(string value)
        {
           statusText.Text = value;
        }


        /// <summary>
        /// Clears the selection of the ListBox that raised the event; the cast throws if the sender
        /// is any other type.
        /// </summary>
        private void SelectItem(object sender, MouseButtonEventArgs e)
        {
            ((ListBox)sender).SelectedItem = null;
        }

        /// <summary>
        /// Opens the selected entry: "[]" goes up one level, a directory is entered, and any other
        /// file is ignored.
        /// </summary>
        private void OpenEditHandler(object o, MouseButtonEventArgs e)
        {
            IFileBrowser vm = DataContext as IFileBrowser;
            if (vm == null)
                return;

            FileItem file = vm.SelectedFile;

            if (file == null)
                return;

            if (file.Name == "[]")
            {
                vm.NavigateUp();
            }
            else
            {
                if (file.IsDirectory())
                {
                    // Adds a "/" only when FullPath is non-empty and lacks one: "/data" plus
                    // "logs" gives "/data/logs", "/data/" gives "/data/logs", and an empty path
                    // gives "logs".
                    vm.NavigateTo(vm.FullPath + (string.IsNullOrEmpty(vm.FullPath) || vm.FullPath.Substring(vm.FullPath.Length - 1) == "/" ? string.Empty : "/") + file.Name);
                }
            }
        }

        /// <summary>
        /// Passed to a FileExplorer as its Workspace callback so it can refresh this list.
        /// </summary>
        private void OpenEditHandler1()
        {
            ListViewHelper.RefreshView(fileList.Items, null, fileList, null);
        }

        private void Device_RefreshFilesEvent(ListChangeAction requestItem, object messageData)
        {
            // Only ContentChanged refreshes the list; every other action is ignored.
            if (requestItem == ListChangeAction.ContentChanged)
                ListViewHelper.RefreshView(fileList.Items, null, fileList, null);
        }

        private void OnShowNewFolderDialog(object o, RoutedEventArgs e)
        {
            IFileBrowser vm = DataContext as IFileBrowser;
            if (vm == null)
                return;

            if (!vm.NewFolderCommand.CanExecute(null))
                return;

            // Starts empty; the prompt writes the user's text back through the ref argument, and
            // the folder is created only if the prompt returns true.
            string text = "";
            if (DialogHelper.PromptForInputOwned("New Folder", "New Folder", Device.DeviceWindow, ref text))
            {
                vm.NewFolderCommand.Execute(text);
            }
        }

        private void OnDeleteFile(object o, RoutedEventArgs e)
        {
            IFileBrowser vm = DataContext as IFileBrowser;
            if (vm == null)
                return;

            if (vm.SelectedFile == null)
                return;

            var name = vm.SelectedFile.Name;
            // Entries named "[]" or "/", or ending in ":", are never offered for deletion.
            if (name == "[]" || name == "/" ||
                name.EndsWith(":"))
                return;

            if (vm.DeleteCommand.CanExecute(null))
            {
                string str = "";
                int itemscount = vm.SelectedFiles.Count;
                // One selected item names the file; more give a count, e.g. three items produce
                // the count message followed by "3 " and the localized word for items.
                if (itemscount == 1)
                    str = LocalizationResources.AppResources.MsgAreYouSureDeleteThisFile + name + "?";
                else
                    str = LocalizationResources.AppResources.MsgAreYouSureDeleteTheseFilesAndFolders + itemscount.ToString() + " " + LocalizationResources.AppResources.Items + "?";

                var result = DialogHelper.ShowYesNoDialog(Device.DeviceWindow, LocalizationResources.AppResources.Confirm, str, false, MessageBoxImage.Exclamation);
                // The delete runs only when the dialog result equals true.
                if (result == true)
                {
                    vm.DeleteCommand.Execute(null);
                }
            }
        }

        private void OnNavigateHome(object o, RoutedEventArgs e)
        {
            (DataContext as IFileBrowser).Refresh();
        }

        /// <summary>
        /// Copies the selection in this browser and pastes it into the partner browser. Paste runs
        /// only after Copy has executed and only if the partner allows it.
        /// </summary>
        private void OnNavigateStore(object o, RoutedEventArgs e)
        {
            IFileBrowser vm = DataContext as IFileBrowser;
            var vmPartner = vm.PartnerControl;

            // A device older than Limits.MinLargeFileVersion cannot receive files larger than
            // Int32.MaxValue from a FileExplorer partner, so the copy stops after a message.
            if ((vmPartner is FileExplorer) && (vm is DeviceModel) && ((DeviceModel)vm).Version < Limits.MinLargeFileVersion && HasLargeFile(vm.FullPath, vm.SelectedFiles))
            {
                var msg = LocalizationResources.AppResources.MsgSpaceNotAvailable + LocalizationResources.AppResources.ProductWeb;
                DialogHelper.ShowMessageBox(Device.DeviceWindow, msg, MessageBoxImage.Exclamation);
                return;
            }

            if (vm.CopyCommand.CanExecute(null))
            {
                vm.CopyCommand.Execute(null);

                if (vmPartner.PasteCommand.CanExecute(null))
                {
                    vmPartner.PasteCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Directories are skipped; only file sizes are checked, and an empty list returns false.
        /// </summary>
        private bool HasLargeFile(string path, List<FileItem> list)
        {
            foreach (var f in list)
            {
                if (f.IsDirectory())
                    continue;

                if (IsLargerThanInt32(f.GetSize()))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsLargerThanInt32(long f)
        {
            // 2,147,483,648 bytes returns true; 2,147,483,647 returns false.
            return f > Int32.MaxValue;
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            // Enter in the path box navigates to the typed text.
            if(e.Key == Key.Return)
            {
                (DataContext as IFileBrowser).NavigateTo(pathCombo.Text);
            }
        }

        /// <summary>
        /// Renames a single selected entry. The prompt is pre-filled with its current name, and
        /// multiple selections or the "[]", "/" and ":"-suffixed entries are left alone.
        /// </summary>
        private void OnGotoTarget(object o, RoutedEventArgs e)
        {
            if ((FileItem)fileList.SelectedItem == null)
                return;

            var vm = DataContext as IFileBrowser;

            if (fileList.SelectedItems.Count > 1)
                return;

            var name = ((FileItem)fileList.SelectedItem).Name;
            if (name == "[]" || name == "/" ||
                name.EndsWith(":"))
                return;

            if (vm == null)
                return;

            if (!vm.RenameCommand.CanExecute(null))
                return;

            string output = name;
            if (DialogHelper.PromptForInputOwned("Rename", "Rename", Device.DeviceWindow, ref output))
            {
                vm.RenameCommand.Execute(output);
            }
        }

        /// <summary>
        /// Supplies the owner window for every dialog this control shows.
        /// </summary>
        public DeviceModel Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
            }
        }

        private void TreeView_KeyDown(object sender, KeyEventArgs e)
        {
            int now = Environment.TickCount;
            // On the first key press last equals now, so the prefix is kept.
            int last = lastKeyTick ?? Environment.TickCount;
            // Typing "a" then "b" within 850 ms searches for "ab"; a longer pause before "b"
            // restarts the search with "b".
            if (Math.Abs(now - last) > 850)
                typedPrefix = string.Empty;

            char key = KeyCharConverter.ToChar(e.Key);
            typedPrefix += key.ToString();

            IFileBrowser vm = DataContext as IFileBrowser;
            if (vm != null)
            {
                foreach (FileItem item in vm.FolderItems)
                {
                    // Takes the first match in FolderItems order, comparing case-insensitively
                    // under the current culture.
                    if (item.DisplayName.StartsWith(typedPrefix, StringComparison.CurrentCultureIgnoreCase))
                    {
                        fileList.SelectedItem = item;
                        fileList.ScrollIntoView(item);
                        // The container is null when the item has no generated ListBoxItem, so
                        // focus is moved only when one exists.
                        ListBoxItem container = fileList.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                        if (container != null)
                            container.Focus();
                        break;
                    }
                }
            }

            // Timestamp is taken after the search, so the 850 ms gap is measured from the end of
            // the previous key's handling.
            lastKeyTick = Environment.TickCount;
            // Marking the key handled stops other routed handlers from processing it.
            e.Handled = true;
        }

        private void OnLocation_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Navigation happens only while the drop-down is open, so selection changes made with
            // it closed do not navigate.
            if (pathCombo.IsDropDownOpen && pathCombo.SelectedValue != null)
                (DataContext as IFileBrowser).NavigateTo(pathCombo.SelectedValue.ToString());
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A DeviceModel gets the ContentChanged refresh handler and nothing else; only a
            // FileExplorer gets the Workspace callback.
            if (DataContext is DeviceModel)
            {
                ((DeviceModel)DataContext).ListChangedHandler = new ListChangeHandler(Device_RefreshFilesEvent);
                return;
            }

            if (DataContext is FileExplorer)
                ((FileExplorer)DataContext).ActiveWorkspace = new Workspace(OpenEditHandler1);
        }

        private void OnLocationLostFocus(object sender, RoutedEventArgs e)
        {
            // Pulls the bound value back into the combo, discarding typed text that was never
            // submitted with Enter.
            pathCombo.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
        }
    }
}
