// The device window's pages under the names other files give them: the panel screen's view model
// (ScreenViewModel) is the PHMI view model, and the page the window builds as PagesMenu and serves at the
// panel app link (PhmiFileUploadMenu) is the panel screen ScreenPreviewPage. The file explorer page
// (FileExchangePanel) is App.FileExchange.ExchangeLogView, whose device (ExchangeDevice) is the session.
global using ScreenViewModel = PhmiScreenViewModel;
global using PhmiFileUploadMenu = App.Views.ScreenPreviewPage;
global using FileExchangePanel = App.FileExchange.ExchangeLogView;
global using ExchangeDevice = DeviceModel;
