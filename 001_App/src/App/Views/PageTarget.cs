namespace App.Views
{
    /// <summary>
    /// The pages MainWindow.NavigateTo opens. ConnectionDetails is the page of the details link,
    /// which ConnectionLogPage shows before it navigates there, and NavigateTo opens that link's
    /// source for Exit; DeviceStatus is the Status page, where MainView shows a device's state. Map, the
    /// page with MainView's map that the location search shows after its reset, is taken to be MyCloud,
    /// the shell's default title link: the links' sources are hidden, so no part says which it is.
    /// </summary>
    internal enum PageTarget
    {
        MyCloud,
        ManageAccount,
        Download,
        Status,
        Logout,
        Exit,
        ConnectionDetails = Exit,
        DeviceStatus = Status,
        Map = MyCloud,
    }
}
