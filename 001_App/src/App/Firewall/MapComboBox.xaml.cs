/*
 * Address autocomplete: typing, pasting and deleting in the address combo box store the text as a
 * pending query and restart a stopwatch. A background thread started in the constructor polls
 * every 10 ms and sends the query once 300 ms pass with no new input. The thread fetches an XML
 * document over HTTP with the session id, then hands it to the UI dispatcher, which parses
 * addresses and coordinates into LocationsFound, the combo box's item source. The fields
 * queryToSearch, requestNotStarted and sw are written by the UI handlers and read by the worker.
 * The search, clear and focus handlers toggle SearchingAddress, switch the main window's mode and
 * raise LocationCleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using App.Views;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using Microsoft.Maps.MapControl.WPF;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using FirstFloor.ModernUI.Windows.Controls;

namespace App.Firewall
{
    /// <summary>
    /// Interaction logic for MapComboBox.xaml
    /// </summary>
    internal sealed partial class MapComboBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Polling thread that runs job; job sets this back to null when its loop ends.
        /// </summary>
        private Thread worker;
        /// <summary>
        /// Latest non-empty text to look up; the worker takes it and resets it to null before
        /// sending.
        /// </summary>
        private string queryToSearch;
        private bool _run;
        /// <summary>
        /// True while input has arrived since the worker's last check; the worker clears it after
        /// the quiet period, whether or not a query was pending.
        /// </summary>
        private bool requestNotStarted;
        /// <summary>
        /// Measures time since the last input; OnAutocompleteInput restarts it.
        /// </summary>
        private Stopwatch sw;

        public MapComboBox()
        {
            InitializeComponent();

            // Created before any handler or dispatched parse can call Clear or Add on it.
            this.LocationsFound = new ObservableCollection<DeviceLocation>();
            this.worker = new Thread(job);
            // A background thread does not keep the process alive after the foreground threads
            // end.
            this.worker.IsBackground = true;
            this._run = true;
            this.worker.Start();
            this.requestNotStarted = true;
            this.sw = new Stopwatch();
            // Builds the template parts now, so named parts inside it can be looked up.
            this.addressBox.ApplyTemplate();
        }

        /// <summary>
        /// Bindings and direct SetValue calls bypass the wrappers below, so those changes raise no
        /// PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SessionIdProperty = 
            DependencyProperty.Register(StringTable.Get(884125760), typeof(string), typeof(MapComboBox));
        public static readonly DependencyProperty LocationsFoundProperty = 
            DependencyProperty.Register(StringTable.Get(884205118), typeof(ObservableCollection<DeviceLocation>), typeof(MapComboBox));
        public static readonly DependencyProperty SelectedLocationProperty = 
            DependencyProperty.Register(StringTable.Get(884096974), typeof(DeviceLocation), typeof(MapComboBox));
        public static readonly DependencyProperty HideTextViewProperty = 
            DependencyProperty.Register(StringTable.Get(884205077), typeof(bool), typeof(MapComboBox));

        /// <summary>
        /// Raised on every selection change in the address box and after a confirmed clear.
        /// </summary>
        public event EventHandler LocationCleared;

        /// <summary>
        /// Debounce loop: input at 0 ms and again at 200 ms restarts the stopwatch, so the check
        /// first passes near 500 ms with the text from the second input.
        /// </summary>
        private void job()
        {
            string queryParam = string.Empty;

            while (this._run)
            {
                Thread.Sleep(10);
                if (requestNotStarted && sw.ElapsedMilliseconds > 300)
                {
                    if (!string.IsNullOrEmpty(this.queryToSearch))
                    {
                        queryParam = this.queryToSearch;
                        this.queryToSearch = null;
                        // The flag is cleared before the blocking request, so input typed
                        // meanwhile sets it again and leads to another request after the next
                        // quiet period.
                        this.requestNotStarted = false;
                        // The request runs on this worker and only the parsing runs on the UI
                        // dispatcher, so LocationsFound is only changed from the UI thread.
                        var resultXML = RequestLocations(queryParam);
                        UiDispatcher.GetDispatcher().BeginInvoke(new Action(() =>
                        {
                            performingXMLParsingAndGettingLocation(resultXML);
                        }));
                    }
                    else
                    {
                        // With no pending text, clearing the flag stops re-checking until the next
                        // input.
                        requestNotStarted = false;
                    }
                }

            }
            this.worker = null;
        }

        public string SessionId
        {
            get { return (string)GetValue(SessionIdProperty); }
            set
            {
                SetValue(SessionIdProperty, value);
                RaisePropertyChanged(StringTable.Get(884125760));
            }
        }

        public ObservableCollection<DeviceLocation> LocationsFound
        {
            get { return (ObservableCollection<DeviceLocation>)GetValue(LocationsFoundProperty); }
            private set
            {
                SetValue(LocationsFoundProperty, value);
            }
        }

        public DeviceLocation SelectedLocation
        {
            get { return (DeviceLocation)GetValue(SelectedLocationProperty); }
            set
            {
                SetValue(SelectedLocationProperty, value);
                RaisePropertyChanged(StringTable.Get(884096974));
            }
        }

        public bool HideTextView
        {
            get { return (bool)GetValue(HideTextViewProperty); }
            set
            {
                SetValue(HideTextViewProperty, value);
                RaisePropertyChanged(StringTable.Get(884205077));
            }
        }

        /// <summary>
        /// A plain field, not a dependency property; the setter raises PropertyChanged on every
        /// set, even an unchanged value.
        /// </summary>
        private bool searchingAddress = false;
        public bool SearchingAddress
        {
            get { return this.searchingAddress; }
            set
            {
                this.searchingAddress = value;
                RaisePropertyChanged(StringTable.Get(884205062));
            }
        }

        /// <summary>
        /// Blocks the calling worker until the response arrives; returns the loaded XML, or null on
        /// any failure, including a non-OK status thrown and caught below.
        /// </summary>
        public XmlDocument RequestLocations(string query)
        {
            // Dependency property values are read on the control's thread, so other threads fetch
            // SessionId through a synchronous Dispatcher.Invoke.
            string sessionId = CheckAccess() ? SessionId : (string)Dispatcher.Invoke(new Func<string>(() => SessionId));
            // The query is URL-escaped, with null treated as empty, and placed between two fixed
            // URL parts ahead of the session id.
            HttpWebRequest request = WebRequest.Create(StringTable.Get(884204031) + Uri.EscapeDataString(query ?? string.Empty) + StringTable.Get(884203954) + sessionId) as HttpWebRequest;

            try
            {
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(String.Format(
                        StringTable.Get(884203923), response.StatusCode,
                            response.StatusDescription));
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, Load fetches no external DTDs or entities named in the
                    // response.
                    doc.XmlResolver = null;
                    doc.Load(response.GetResponseStream());
                    return doc;
                }
            }
            catch (Exception ex)
            {
                // A failure whose lowercased message contains the stored text logs out; the logout
                // goes through the UI dispatcher because this runs on the worker.
                if (ex.Message.ToLower().Contains(StringTable.Get(884203895)))
                {
                    UiDispatcher.GetDispatcher().BeginInvoke(new Action(() => SessionHandler.Instance.Logout()));
                }
                return null;
            }
        }

        /// <summary>
        /// A null document returns early and leaves earlier results shown; otherwise the list is
        /// emptied before new results are added.
        /// </summary>
        private void performingXMLParsingAndGettingLocation(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return;
            }

            this.LocationsFound.Clear();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            // The prefix lets the XPath expressions below match elements in the response's
            // namespace.
            nsmgr.AddNamespace(StringTable.Get(884203880), StringTable.Get(884203861));

            XmlNodeList results = xmlDoc.SelectNodes(StringTable.Get(884203822), nsmgr);

            if (results.Count != 0)
            {
                foreach (XmlNode loc in results)
                {
                    DeviceLocation n;
                    XmlNode addr = loc.SelectSingleNode(StringTable.Get(884203780), nsmgr);
                    string p = addr.InnerText;

                    XmlNodeList coords = loc.SelectNodes(StringTable.Get(884203769), nsmgr);
                    // Only the first coordinate node per result is used; InvariantCulture makes
                    // "47.6" parse the same under locales with a decimal comma.
                    double latitude = double.Parse(coords[0].SelectSingleNode(StringTable.Get(884203711), nsmgr).InnerText, CultureInfo.InvariantCulture);
                    double longitude = double.Parse(coords[0].SelectSingleNode(StringTable.Get(884203668), nsmgr).InnerText, CultureInfo.InvariantCulture);
                    
                    n = new DeviceLocation(latitude, longitude, p);
                    // Results equal to one already listed, as judged by Contains, are skipped.
                    if (!this.LocationsFound.Contains(n))
                    {
                        this.LocationsFound.Add(n);
                        this.addressBox.ItemsSource = this.LocationsFound;
                    }
                }
            }
        }

        /// <summary>
        /// Every selection change, including picking a result, raises LocationCleared.
        /// </summary>
        private void addressBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.RaiseLocationCleared();
        }

        public void RaiseLocationCleared()
        {
            if (this.LocationCleared != null)
            {
                this.LocationCleared(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks the search state, empties the box when HideTextView is set, and clears the map's
        /// search before switching the main window to Search mode.
        /// </summary>
        private void OnSearchButtonClick(object sender, RoutedEventArgs e)
        {
            SearchingAddress = true;
            clearAutocompleteElementsUI();
            this.addressBox.Focus();
            MainApplication.MainWindow.MapView.ClearSearch();
            MainApplication.MainWindow.SetMode(MainWindow.AppMode.Search);
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            MessageDialog yes_No = new MessageDialog();
            yes_No.Title = StringTable.Get(884203660);
            yes_No.Message = StringTable.Get(884203619);
            yes_No.SetImageKind(MessageBoxImage.Question);
            yes_No.Buttons = new List<Button> { yes_No.YesButton, yes_No.NoButton };
            yes_No.ShowDialog();

            // Any result other than true leaves the selection unchanged.
            if (yes_No.FinalResult == true)
            {
                // Replaced with a location at latitude 0, longitude 0 and a null address rather
                // than with null.
                SelectedLocation = new DeviceLocation(0d, 0d, null);
                this.RaiseLocationCleared();
            }
        }

        ////////////AUTOCOMPLETE

        private void OnAddressBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var c = (ComboBox)sender;
            // PreviewTextInput fires before the characters are inserted, so the query joins Text
            // with e.Text: "Ber" plus "l" gives "Berl".
            if (!string.IsNullOrEmpty(c.Text + e.Text))
            {
                this.queryToSearch = c.Text + e.Text;
            }

            // The timer restarts even when no query was stored, so the worker still runs one
            // check.
            this.OnAutocompleteInput(sender);
        }

        private void OnAddressBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Finds the text box part of the template by its stored name and focuses it when
            // present.
            var textEdit = (TextBox)addressBox.Template.FindName(StringTable.Get(884203560), this.addressBox);
            if (textEdit != null)
            {
                textEdit.Focus();
            }
        }

        private void ComboBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            var c = (ComboBox)sender;
            // Text is read after the pasted content has been inserted, so the query holds the
            // new text.
            c.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!string.IsNullOrEmpty(c.Text))
                {
                    this.queryToSearch = c.Text;
                }

                this.OnAutocompleteInput(sender);
            }));
        }

        private void OnAddressBoxKeyUp(object sender, KeyEventArgs e)
        {
            // KeyUp fires after Back or Delete has edited the box, so Text already holds the
            // result.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                var c = (ComboBox)sender;
                if (!string.IsNullOrEmpty(c.Text))
                {
                    this.queryToSearch = c.Text;
                }
                else
                {
                    this.clearAutocompleteElementsUI();
                }
                this.OnAutocompleteInput(sender);
            }
        }

        /// <summary>
        /// Shared by every input handler: opens the drop-down and restarts the 300 ms quiet period
        /// the worker waits for.
        /// </summary>
        private void OnAutocompleteInput(object sender)
        {
            ComboBox c = (ComboBox)sender;
            c.IsDropDownOpen = true;
            this.sw.Restart();
            this.requestNotStarted = true;
        }

        private void OnComboBoxDropDownClosed(object sender, EventArgs e)
        {
            this.SearchingAddress = false;
            this.clearAutocompleteElementsUI();
        }

        private void OnButtonSearchAddressClick(object sender, RoutedEventArgs e)
        {
            this.SearchingAddress = false;
            this.clearAutocompleteElementsUI();
        }

        private void OnComboBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus also fires as focus moves between parts inside the combo box, so the reset
            // waits until keyboard focus has left it entirely.
            if(!this.addressBox.IsKeyboardFocusWithin)
            {
                this.SearchingAddress = false;
                this.addressBox.IsDropDownOpen = false;
                this.clearAutocompleteElementsUI();
            }
        }

        private void clearAutocompleteElementsUI()
        {
            // Acts only when HideTextView is true; otherwise the text and results stay.
            if(HideTextView)
            {
                this.addressBox.Text = null;
                this.LocationsFound.Clear();
            }
        }

        ////MVVM

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
