namespace App.Views
{
    /// <summary>
    /// The pages MainWindow.NavigateTo opens. ConnectionDetails is the page of the details link,
    /// which ConnectionLogPage shows before it navigates there, and NavigateTo opens that link's
    /// source for Exit; DeviceStatus is the Status page, where MainView shows a device's state; Map is
    /// MainView's own page, the directory with the device map (LocationSearchControl goes back to it).
    /// </summary>
    internal enum PageTarget
    {
        MyCloud,
        ManageAccount,
        Download,
        Status,
        Logout,
        Exit,
        Map,
        ConnectionDetails = Exit,
        DeviceStatus = Status,
    }
}
