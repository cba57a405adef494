// Stand-in for FirstFloor.ModernUI's ModernWindow and ModernDialog (FirstFloor.ModernUI.Windows.Controls),
// with the members this project calls. A ModernWindow shows a logo, its title links and menu link groups (a
// link click opens the link's page), and a ModernFrame named "ContentFrame" showing ContentSource. A
// ModernDialog shows its content above its Buttons; OK and Yes close it with FinalResult and DialogResult true,
// No and Cancel with false, Close with neither. FinalResult is a stored answer: setting it does not close the
// dialog. The buttons close it through their Command, as the library's do, so a caller
// that clears or replaces a button's Command keeps the dialog open or closes it itself (the callers record
// which button was pressed in their own Click handlers, which run before the Command).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: System.Windows.Markup.XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Presentation")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://firstfloor.org/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ContentSourceProperty = DependencyProperty.Register(
            nameof(ContentSource), typeof(Uri), typeof(ModernWindow),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty LogoDataProperty = DependencyProperty.Register(
            nameof(LogoData), typeof(ImageSource), typeof(ModernWindow));
        public static readonly DependencyProperty ContentLoaderProperty = ModernFrame.ContentLoaderProperty.AddOwner(typeof(ModernWindow));

        /// <summary>The command of the menu's link buttons: it opens the page its parameter names.</summary>
        public static readonly RoutedCommand OpenLinkCommand = new RoutedCommand(nameof(OpenLinkCommand), typeof(ModernWindow));

        static ModernWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernWindow), new FrameworkPropertyMetadata(typeof(ModernWindow)));
        }

        public ModernWindow()
        {
            CommandBindings.Add(new CommandBinding(OpenLinkCommand, (s, e) => ContentSource = e.Parameter as Uri));
        }

        public LinkGroupCollection MenuLinkGroups { get; } = new LinkGroupCollection();

        public LinkCollection TitleLinks { get; } = new LinkCollection();

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        public ImageSource LogoData
        {
            get { return (ImageSource)GetValue(LogoDataProperty); }
            set { SetValue(LogoDataProperty, value); }
        }

        public IContentLoader ContentLoader
        {
            get { return (IContentLoader)GetValue(ContentLoaderProperty); }
            set { SetValue(ContentLoaderProperty, value); }
        }
    }

    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(
            nameof(Buttons), typeof(IEnumerable<Button>), typeof(ModernDialog));

        static ModernDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModernDialog), new FrameworkPropertyMetadata(typeof(ModernDialog)));
        }

        public ModernDialog()
        {
            OkButton = MakeButton("OK", true);
            CancelButton = MakeButton("Cancel", false);
            YesButton = MakeButton("Yes", true);
            NoButton = MakeButton("No", false);
            CloseButton = MakeButton("Close", null);
            OkButton.IsDefault = true;
            CancelButton.IsCancel = true;
            Buttons = new[] { CloseButton };
        }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        /// <summary>The dialog's answer: set by the button pressed (true for OK and Yes, false for No and
        /// Cancel, null for Close) or by the dialog's own code; setting it leaves the dialog open.</summary>
        public bool? FinalResult { get; set; }

        public Button OkButton { get; }
        public Button CancelButton { get; }
        public Button YesButton { get; }
        public Button NoButton { get; }
        public Button CloseButton { get; }

        private Button MakeButton(string text, bool? dialogResult)
        {
            return new Button { Content = text, MinWidth = 80, Margin = new Thickness(4, 0, 0, 0), Command = new CloseCommand(this, dialogResult) };
        }

        /// <summary>A dialog button's Command: stores the button's answer in FinalResult and closes the dialog
        /// with it as DialogResult.</summary>
        private sealed class CloseCommand : ICommand
        {
            private readonly ModernDialog dialog;
            private readonly bool? dialogResult;

            public CloseCommand(ModernDialog dialog, bool? dialogResult)
            {
                this.dialog = dialog;
                this.dialogResult = dialogResult;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                dialog.FinalResult = dialogResult;
                if (dialogResult.HasValue)
                {
                    // Setting DialogResult closes a dialog shown with ShowDialog; a window shown with Show refuses it.
                    try { dialog.DialogResult = dialogResult; return; }
                    catch (InvalidOperationException) { }
                }
                dialog.Close();
            }
        }
    }
}
