using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;

namespace App.Views
{
    /// <summary>
    /// Control that provides location serach and select capability via text address
    /// </summary>
    internal sealed partial class LocationSearchControl : UserControl, INotifyPropertyChanged
    {

        #region Lookup state

        /// <summary>
        /// Time in milliseconds to wait after the last change before looking up the text
        /// </summary>
        private const long textDelay = 300;

        private Thread lookupThread;
        private string storeText;
        private bool isLookupThreadRunning;
        private bool searchThread;
        private Stopwatch sw;

        #endregion

        #region Dependancy properties

        /// <summary>
        /// SessionId dependancy property
        /// </summary>
        public static readonly DependencyProperty SessionIdProperty =
            DependencyProperty.Register("SessionId", typeof(string), typeof(LocationSearchControl));

        public string SessionId { get { return (string)GetValue(SessionIdProperty); } set { SetValue(SessionIdProperty, value); NotifyPropertyChanged(SessionIdProperty.Name); } }

        /// <summary>
        /// LocationsFound dependancy property
        /// </summary>
        public static readonly DependencyProperty LocationsFoundProperty =
            DependencyProperty.Register("LocationsFound", typeof(ObservableCollection<GeoPoint>), typeof(LocationSearchControl));

        public ObservableCollection<GeoPoint> LocationsFound { get { return (ObservableCollection<GeoPoint>)GetValue(LocationsFoundProperty); } private set { SetValue(LocationsFoundProperty, value); } }

        /// <summary>
        /// SelectedLocation dependancy property
        /// </summary>
        public static readonly DependencyProperty SelectedLocationProperty =
            DependencyProperty.Register("SelectedLocation", typeof(GeoPoint), typeof(LocationSearchControl));

        public GeoPoint SelectedLocation { get { return (GeoPoint)GetValue(SelectedLocationProperty); } set { SetValue(SelectedLocationProperty, value); NotifyPropertyChanged(SelectedLocationProperty.Name); } }

        /// <summary>
        /// HideTextView dependancy property
        /// </summary>
        public static readonly DependencyProperty HideTextViewProperty =
            DependencyProperty.Register("HideTextView", typeof(bool), typeof(LocationSearchControl));

        public bool HideTextView { get { return (bool)GetValue(HideTextViewProperty); } set { SetValue(HideTextViewProperty, value); NotifyPropertyChanged(HideTextViewProperty.Name); } }

        /// <summary>
        /// Property indicating if the textbox data is being entered
        /// </summary>
        private bool _searchingAddress = false;
        public bool SearchingAddress { get { return _searchingAddress; } set { _searchingAddress = value; NotifyPropertyChanged("SearchingAddress"); } }


        #endregion

        #region Query data

        /// <summary>
        /// Query location service with string
        /// </summary>
        /// <param name="lookup">String to lookup</param>
        /// <returns>Query result</returns>
        public XmlDocument FetchLocations(string lookup)
        {

            // The lookup text is placed in the URL path unescaped, and SessionId is sent as the
            // service key.
            string sessionId = CheckAccess() ? SessionId : (string)Dispatcher.Invoke(new Func<string>(() => SessionId));
            HttpWebRequest webRequest = WebRequest.Create("https://dev.virtualearth.net/REST/v1/Locations/"+lookup+"?includeEntityTypes=PopulatedPlace&key="+sessionId) as HttpWebRequest;

            try
            {
                using (HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception(String.Format(
                        "Server error (HTTP {0}: {1}).",
                        webResponse.StatusCode,
                        webResponse.StatusDescription));
                    }

                    XmlDocument responseDoc = new XmlDocument();
                    // A null XmlResolver keeps the parser from fetching external entities or DTDs
                    // named in the response.
                    responseDoc.XmlResolver = null;
                    responseDoc.Load(webResponse.GetResponseStream());

                    return responseDoc;
                }
            }
            catch (Exception e)
            {
                // A 401 in the exception message clears the stored map credentials. Every failure
                // returns null.
                if (e.Message.ToLower().Contains("401".ToLower()))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => MapSessionManager.Instance.ResetCredentials()));
                }

                return null;
            }

        }

        /// <summary>
        /// Lookup the actual location and add it to the Locations Found list
        /// </summary>
        /// <param name="xmlDocument">Query return document</param>
        private void AddLocationFoundToList(XmlDocument xmlDocument)
        {

            // A null document, from a failed fetch, leaves the earlier results in place.
            if (xmlDocument == null)
                return;

            LocationsFound.Clear();

            XmlNamespaceManager xmlns = new XmlNamespaceManager(xmlDocument.NameTable);
            xmlns.AddNamespace("ns", "http://schemas.microsoft.com/search/local/ws/rest/v1");

            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/ns:Response/ns:ResourceSets/ns:ResourceSet/ns:Resources/ns:Location", xmlns);

            if (xmlNodeList.Count > 0)
            {
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    // The service's XML namespace is used for every query, so the same prefix must
                    // be passed to each SelectNodes and SelectSingleNode call.
                    string locationName = xmlNode.SelectSingleNode("ns:Name", xmlns).InnerText;

                    //Breakdown point node to get lat and and long
                    XmlNodeList xmlNodeListPoint = xmlNode.SelectNodes("ns:Point", xmlns);
                    // Coordinates are parsed with the invariant culture, so "47.6" reads correctly
                    // whatever the user's locale.
                    var latitude = Double.Parse(xmlNodeListPoint[0].SelectSingleNode("ns:Latitude", xmlns).InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    var longitude = Double.Parse(xmlNodeListPoint[0].SelectSingleNode("ns:Longitude", xmlns).InnerText, System.Globalization.CultureInfo.InvariantCulture);

                    //Insert the lookup result so the user can verify it
                    GeoPoint location = new GeoPoint(latitude, longitude, locationName);

                    // Contains uses GeoPoint's equality, so a repeated result is added only once.
                    if (!LocationsFound.Contains(location))
                    {
                        LocationsFound.Add(location);
                        addressComboBox.ItemsSource = LocationsFound;
                    }
                }
            }

        }

        #endregion

        #region Control

        /// <summary>
        /// Control cunstructor
        /// </summary>
        public LocationSearchControl()
        {
            InitializeComponent();

            // The collection has to exist before the lookup thread can run, since that thread's
            // callbacks clear and fill it.
            LocationsFound = new ObservableCollection<GeoPoint>();

            // start lookup thread
            lookupThread = new Thread(LocationLookup);
            // A background thread does not keep the process alive when the app closes.
            lookupThread.IsBackground = true;
            isLookupThreadRunning = true;
            lookupThread.Start();

            // start the text search thread
            searchThread = true;
            sw = new Stopwatch();

           addressComboBox.ApplyTemplate();
        }

        #region Lookup thread

        /// <summary>
        /// Timer thread that is run to determine when to lookup the text being entered in the address box
        /// </summary>
        private void LocationLookup()
        {

            string lookUpString = String.Empty;
            while (isLookupThreadRunning)
            {
                Thread.Sleep(10);

                // Every 10 ms this checks whether more than 300 ms have passed since the last
                // edit. Only after such a pause is the latest text looked up.
                if (searchThread && sw.ElapsedMilliseconds > textDelay)
                {
                    //Lookup last string
                    if (!String.IsNullOrEmpty(storeText))
                    {
                        // The text is captured and storeText cleared so each pause starts a single
                        // lookup.
                        lookUpString = storeText;
                        storeText = null;
                        searchThread = false;
                        // The fetch runs on this thread; only the list update runs on the UI
                        // thread, because it touches the collection and the combo box.
                        XmlDocument xmldoc = FetchLocations(lookUpString);
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            AddLocationFoundToList(xmldoc);
                        }));
                    }
                    else
                    {
                        searchThread = false;
                    }
                }
            }

            lookupThread = null;
        }
        #endregion

        #endregion

        #region Event handlers

        /// <summary>
        /// Raised whenever a location is selected or the selection is reset.
        /// </summary>
        public event EventHandler SearchRequested;

        /// <summary>
        /// Raise the SearchRequested event
        /// </summary>
        public void RaiseSearchRequested()
        {
            if (SearchRequested != null)
            {
                SearchRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handle the selection changes of the address box
        /// </summary>
        /// <param name="sender">Sender of the selection changed event</param>
        /// <param name="e">Event arguments.</param>
        private void AddressBox_SelectionChanged(object sender, EventArgs e)
        {
            RaiseSearchRequested();
        }

        /// <summary>
        /// Handle the pressed key events for entering a string into the textbox
        /// </summary>
        /// <param name="sender">Sender of the key click event</param>
        /// <param name="e">Event arguments of the key clicked</param>
        private void AddressBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var text = (ComboBox)sender;
            // PreviewTextInput fires before the new character is in the box, so the character is
            // added by hand. For example, "Par" plus "i" stores "Pari".
            if (!String.IsNullOrEmpty(text.Text + e.Text))
            {
                storeText = text.Text + e.Text;
            }

            changeAddress(sender);
        }

        /// <summary>
        /// Handle the back and delete keys
        /// </summary>
        /// <param name="sender">Sender of the key up event</param>
        /// <param name="e">Event arguments of the key released</param>
        private void AddressBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Back and Delete produce no text input, so the text after the key is read on key up.
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                var text = (ComboBox)sender;
                if (!String.IsNullOrEmpty(text.Text))
                {
                    storeText = text.Text;
                }
                else
                {
                    // An emptied box clears the results instead of starting a lookup.
                    HandleResetSearch();
                }

                changeAddress(sender);
            }
        }

        /// <summary>
        /// Handle the paste key event
        /// </summary>
        /// <param name="sender">Sender of the paste key event</param>
        /// <param name="e">Event arguments of the key clicked</param>
        private void AddressBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            var text = (ComboBox)sender;
            // The Pasting event fires before the paste is inserted, so the text is read once it is in.
            text.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!String.IsNullOrEmpty(text.Text))
                {
                    storeText = text.Text;
                }

                changeAddress(sender);
            }));
        }

        private void changeAddress(object sender)
        {
            var text = (ComboBox)sender;
            text.IsDropDownOpen = true;
            // Restarting the stopwatch resets the 300 ms pause, so quick typing leads to a single
            // lookup.
            sw.Restart();
            searchThread = true;
        }



        /// <summary>
        /// Handle dropdown closed events for the address box.
        /// </summary>
        /// <param name="sender">sender of the drop down closed event</param>
        /// <param name="e">Event args</param>
        private void AddressBox_DropDownClosed(object sender, EventArgs e)
        {
            SearchingAddress = false;
            HandleResetSearch();
        }

        /// <summary>
        /// Reset the selector for starting fresh
        /// </summary>
        /// <param name="sender">sender of the search button pressed event</param>
        /// <param name="e">Event args</param>
        private void ResetSelectorButton_Click(object sender, RoutedEventArgs e)
        {
            SearchingAddress = true;
            HandleResetSearch();
            addressComboBox.Focus();
            ShellApplication.shellWindow.toolbarPanel.mkd();
            ShellApplication.shellWindow.NavigateTo(PageTarget.Map);
        }

        /// <summary>
        /// Update the selector to clear all fields and locations
        /// </summary>
        /// <param name="sender">sender of the clear button pressed event</param>
        /// <param name="e">Event args</param>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog dialog = new MessageDialog();
            dialog.Title = "NEW LOCATION SELECTOR SESSION";
            dialog.Message = "Are you sure you want to start a new session and remove all current locations?";
            dialog.SetImageKind(MessageBoxImage.Question);
            dialog.Buttons = new List<Button> { dialog.YesButton, dialog.NoButton };
            dialog.ShowDialog();

            if (dialog.FinalResult == true)
            {
                // A point at 0,0 with no name marks the cleared selection sent to SearchRequested
                // listeners.
                SelectedLocation = new GeoPoint(0, 0, null);
                RaiseSearchRequested();
            }
            return;
        }

        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            SearchingAddress = false;
            HandleResetSearch();
        }

        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles up from the inner text box, so the reset is skipped while focus is
            // still inside the combo box.
            if (!addressComboBox.IsKeyboardFocusWithin)
            {
                SearchingAddress = false;
                addressComboBox.IsDropDownOpen = false;
                HandleResetSearch();
            }
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // PART_EditableTextBox exists only once the template is applied, which the constructor
            // forces.
            TextBox item1 = (TextBox)addressComboBox.Template.FindName("PART_EditableTextBox", addressComboBox);

            if (item1 != null)
            {
                item1.Focus();
            }
        }
        #endregion

        /// <summary>
        /// Publish Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handle property changed notifications
        /// </summary>
        /// <param name="info">Name of property</param>
        protected void NotifyPropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Handle the clear button
        /// </summary>
        private void HandleResetSearch()
        {
            // When HideTextView is true the text and results stay as they are.
            if (!HideTextView)
            {
                addressComboBox.Text = null;
                LocationsFound.Clear();
            }
        }

    }
}
