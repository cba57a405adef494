/*
 * Keeps the theme, font size and accent colour choices in step with AppearanceManager.Current in
 * both directions. Each setter pushes its value into the appearance manager, and the accent colour
 * is also saved as a hex string in the app configuration. The constructor adds one theme link,
 * selects it, derives the font size, restores the saved accent colour, copies the current
 * appearance back, and then listens for later appearance changes to copy them back again.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;

internal sealed class ThemeSettings : NotifyPropertyChanged
{
    public LinkCollection Themes { get; } = new LinkCollection();

    public string[] FontSizes
    {
        get
        {
            // A new array on each read; the second entry maps to Large in SelectedFontSize and
            // anything else to Small.
            return new string[] { ResourceStrings.GetString(739889538), ResourceStrings.GetString(739889550) };
        }
    }

    public Color[] AccentColors
    {
        get
        {
            // A fixed palette of 23 colours.
            return this.accentColors;
        }
    }
    public Link SelectedTheme
    {
        get
        {
            return this.selectedTheme;
        }
        set
        {
            // The equality check ends the loop where SyncFromAppearance assigns the theme that is
            // already selected, so an unchanged value is not pushed to the manager again.
            if (this.selectedTheme != value)
            {
                this.selectedTheme = value;
                base.OnPropertyChanged(ResourceStrings.GetString(739889425));
                // SyncFromAppearance can pass null when no listed theme matches; the current
                // theme source is then left in place.
                if (value != null)
                    AppearanceManager.Current.ThemeSource = value.Source;
            }
        }
    }

    public string SelectedFontSize
    {
        get
        {
            return this.selectedFontSize;
        }
        set
        {
            if (this.selectedFontSize != value)
            {
                this.selectedFontSize = value;
                this.OnPropertyChanged(ResourceStrings.GetString(739889413));
                // Any value other than the large entry, null included, sets Small.
                AppearanceManager.Current.FontSize = value == ResourceStrings.GetString(739889550) ? FontSize.Large : FontSize.Small;
            }
        }
    }

    public Color SelectedAccentColor
    {
        get
        {
            return this.selectedAccentColor;
        }
        set
        {
            if (this.selectedAccentColor != value)
            {
                this.selectedAccentColor = value;
                this.OnPropertyChanged(ResourceStrings.GetString(739889468));
                AppearanceManager.Current.AccentColor = value;
                // The prefix is followed by R, G and B, each formatted with the same format
                // string.
                string hex = ResourceStrings.GetString(739889370) + value.R.ToString(ResourceStrings.GetString(739889346)) + value.G.ToString(ResourceStrings.GetString(739889346)) + value.B.ToString(ResourceStrings.GetString(739889346));

                // Saved on every change, including changes copied in from AppearanceManager
                // through SyncFromAppearance.
                AppSettings.GetConfiguration().Set(ResourceStrings.GetString(739889594), hex);
            }
        }
    }

    public ThemeSettings()
    {
        string themeDefaultSource = ResourceStrings.GetString(739889606) + LocalizationResources.AppResources.DefaultControlCenterTheme;
        this.Themes.Add(new Link
        {
            DisplayName = ResourceStrings.GetString(739889641),
            Source = new System.Uri(themeDefaultSource, System.UriKind.Relative)
        });

        // The list holds exactly one link at this point, so First cannot throw.
        this.SelectedTheme = this.Themes.First<Link>();
        this.SelectedFontSize = ((AppearanceManager.Current.FontSize == FontSize.Large) ? (ResourceStrings.GetString(739889550)) : (ResourceStrings.GetString(739889538)));

        // The saved colour is applied to the manager before SyncFromAppearance, so the selected
        // accent reflects the restored colour.
        this.LoadAccentColor();
        this.SyncFromAppearance();

        AppearanceManager.Current.PropertyChanged += new PropertyChangedEventHandler((object s, PropertyChangedEventArgs e) =>
        {
            // Only these two appearance property names trigger a resync; any other change is
            // ignored.
            if (e.PropertyName == ResourceStrings.GetString(739889485) || e.PropertyName == ResourceStrings.GetString(739889507))
                this.SyncFromAppearance();
        });
    }
    private void LoadAccentColor()
    {
        // A missing key yields the empty default; empty or whitespace text skips loading, and text
        // ColorConverter cannot parse is logged while the current accent stays as it was.
        string str = AppSettings.GetConfiguration().Get(ResourceStrings.GetString(739889594), string.Empty);
        if (!string.IsNullOrWhiteSpace(str))
        {
            try
            {
                AppearanceManager.Current.AccentColor = (Color)ColorConverter.ConvertFromString(str);
            }
            catch
            {
                Logger.Error(ResourceStrings.GetString(739889579) + str);
            }
            return;
        }
    }

    private void SyncFromAppearance()
    {
        // Theme links are matched to the manager's ThemeSource by Uri equality.
        this.SelectedTheme = this.Themes.FirstOrDefault((Link l) => l.Source.Equals(AppearanceManager.Current.ThemeSource));
        this.SelectedAccentColor = AppearanceManager.Current.AccentColor;
    }

    private Color[] accentColors = new Color[]
    {
        Color.FromRgb(0, 137, 207),
        Color.FromRgb(227, 151, 54),
        Color.FromRgb(164, 196, 0),
        Color.FromRgb(96, 169, 23),
        Color.FromRgb(0, 138, 0),
        Color.FromRgb(0, 171, 169),
        Color.FromRgb(27, 161, 226),
        Color.FromRgb(0, 80, 239),
        Color.FromRgb(106, 0, 255),
        Color.FromRgb(170, 0, 255),
        Color.FromRgb(244, 114, 208),
        Color.FromRgb(218, 0, 123),
        Color.FromRgb(216, 0, 115),
        Color.FromRgb(162, 0, 37),
        Color.FromRgb(229, 20, 0),
        Color.FromRgb(250, 104, 0),
        Color.FromRgb(240, 163, 10),
        Color.FromRgb(227, 200, 0),
        Color.FromRgb(130, 90, 44),
        Color.FromRgb(109, 135, 100),
        Color.FromRgb(100, 118, 135),
        Color.FromRgb(118, 96, 138),
        Color.FromRgb(135, 121, 78)
    };

    private Color selectedAccentColor;
    private Link selectedTheme;
    private string selectedFontSize;
}
