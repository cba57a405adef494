/*
 * Exposes the theme, font size and accent color choices for binding and keeps them in step with
 * the shared AppearanceManager in both directions. Each setter pushes its new value into
 * AppearanceManager.Current, and the accent color is also stored through AppConfig as a "#RRGGBB"
 * string that the constructor restores. A handler on the manager's PropertyChanged copies
 * ThemeSource and AccentColor back into the selections, and the inequality check in each setter
 * ends that round trip once the values match.
 */
using System;
using System.Linq;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;
using LocalizationResources;


/// <summary>
/// Provides appearance settings.
/// </summary>
sealed class AppearanceSettings : NotifyPropertyChanged
{
    /// <summary>
    /// Backing field for SelectedAccentColor; stays at the default Color until the constructor
    /// syncs it from the manager.
    /// </summary>
    private Color accentColor;
    private Link selectedTheme;
    private string selectedFontSize;


    /// <summary>
    /// The available accent colors.
    /// </summary>
    private Color[] accentColors = new Color[]{
        // metro colors, see http://msdn.microsoft.com/en-us/library/windows/apps/hh965380.aspx#color
        Color.FromRgb(0x00, 0x89, 0xcf),
        Color.FromRgb(0xe3, 0x97, 0x36),
        Color.FromRgb(0xa4, 0xc4, 0x00),
        Color.FromRgb(0x60, 0xa9, 0x17),
        Color.FromRgb(0x00, 0x8a, 0x00),
        Color.FromRgb(0x00, 0xab, 0xa9),
        Color.FromRgb(0x1b, 0xa1, 0xe2),
        Color.FromRgb(0x00, 0x50, 0xef),
        Color.FromRgb(0x6a, 0x00, 0xff),
        Color.FromRgb(0xaa, 0x00, 0xff),
        Color.FromRgb(0xf4, 0x72, 0xd0),
        Color.FromRgb(0xda, 0x00, 0x7b),
        Color.FromRgb(0xd8, 0x00, 0x73),
        Color.FromRgb(0xa2, 0x00, 0x25),
        Color.FromRgb(0xe5, 0x14, 0x00),
        Color.FromRgb(0xfa, 0x68, 0x00),
        Color.FromRgb(0xf0, 0xa3, 0x0a),
        Color.FromRgb(0xe3, 0xc8, 0x00),
        Color.FromRgb(0x82, 0x5a, 0x2c),
        Color.FromRgb(0x6d, 0x87, 0x64),
        Color.FromRgb(0x64, 0x76, 0x87),
        Color.FromRgb(0x76, 0x60, 0x8a),
        Color.FromRgb(0x87, 0x79, 0x4e)
    };

    /// <summary>
    /// Filled by the constructor with a single entry, so SelectedTheme can only resolve to that one
    /// link or to null.
    /// </summary>
    private LinkCollection themes = new LinkCollection();

    /// <summary>
    /// Initializes a new instance of the AppearanceSettings class.
    /// </summary>
    public AppearanceSettings()
    {
        // initialize theme
        var defaultTheme = "/" + System.Reflection.Assembly.GetEntryAssembly().GetName().Name + ";component/Themes/" + AppResources.DefaultLegacyRouterConfiguratorTheme;
        // The source is a relative component URI built from the entry assembly's name, so the
        // theme resource must live in the executable's own assembly.
        this.Themes.Add(new Link { DisplayName = "dark", Source = new Uri(defaultTheme, UriKind.Relative) });
        // Goes through the setter, so this also sets the manager's ThemeSource.
        this.SelectedTheme = this.Themes.First();
        // Any manager size other than Large maps to "small"; the setter then writes the same size
        // back, because the field starts as null and always differs.
        string fontSize = AppearanceManager.Current.FontSize == FontSize.Large ? "large" : "small";
        this.SelectedFontSize = fontSize;

        // The stored color must be applied to the manager before the sync below, so that
        // SelectedAccentColor picks up the restored value and not the manager's default.
        readAccentColor();
        onAppearanceManagerOnPropertyChanged();

        AppearanceManager.Current.PropertyChanged += (s,e) =>  { 
            // Other manager properties, such as FontSize, are not copied back here.
            if ( e.PropertyName == "ThemeSource" || e.PropertyName == "AccentColor")
            {
                onAppearanceManagerOnPropertyChanged();
            }
        };
    }

    void readAccentColor()
    {
        var colorText = AppConfig.Get().Read(AppResources.UserSelectedAccentColor, string.Empty);
        if (!string.IsNullOrWhiteSpace(colorText))
        {
            try
            {
                AppearanceManager.Current.AccentColor = (Color)ColorConverter.ConvertFromString(colorText);
            }
            catch
            {
                // On a parse failure the manager keeps its current accent color and startup
                // continues.
                Logger.Log("cannot parse color [" + colorText);
            }
        }
    }


    void onAppearanceManagerOnPropertyChanged()
    {
        // If the manager is on a theme whose Source is not in Themes, this yields null; the setter
        // then clears the selection without pushing null back to the manager.
        this.SelectedTheme = this.Themes.FirstOrDefault(x => x.Source.Equals(AppearanceManager.Current.ThemeSource));
        this.SelectedAccentColor = AppearanceManager.Current.AccentColor;
    }

    /// <summary>
    /// Gets the available themes.
    /// </summary>
    public LinkCollection Themes
    {
        get { return this.themes; }
    }

    /// <summary>
    /// Gets the available font sizes.
    /// </summary>
    public string[] FontSizes
    {
        get
        {
            return new[] { "small", "large" };
        }
    }

    /// <summary>
    /// Gets the available accent colors.
    /// </summary>
    public Color[] AccentColors
    {
        get { return this.accentColors; }
    }

    /// <summary>
    /// Gets or sets the selected theme.
    /// </summary>
    public Link SelectedTheme
    {
        get { return this.selectedTheme; }
        set
        {
            // Reference comparison; assigning the already selected link does nothing.
            if (this.selectedTheme != value)
            {
                this.selectedTheme = value;
                OnPropertyChanged("SelectedTheme");

                // and update the actual theme
                if (value != null) AppearanceManager.Current.ThemeSource = value.Source;
            }
        }
    }

    /// <summary>
    /// Gets or sets the selected font size.
    /// </summary>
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
                OnPropertyChanged("SelectedFontSize");

                // Any string other than "large", including null, selects the small size.
                AppearanceManager.Current.FontSize = value == "large" ? FontSize.Large : FontSize.Small;
            }
        }
    }

    /// <summary>
    /// Gets or sets the selected accent color.
    /// </summary>
    public Color SelectedAccentColor
    {
        get { return this.accentColor; }
        set
        {
            if (this.accentColor != value)
            {
                this.accentColor = value;
                OnPropertyChanged("SelectedAccentColor");
                AppearanceManager.Current.AccentColor = value;
                // Alpha is dropped and each channel is two uppercase hex digits, e.g. R=0x00,
                // G=0x89, B=0xCF gives "#0089CF", which ColorConverter parses back when the
                // settings are next constructed.
                var colorText = "#"+value.R.ToString("X2")+value.G.ToString("X2")+value.B.ToString("X2");
                AppConfig.Get().Write(AppResources.UserSelectedAccentColor, colorText);
            }
        }
    }
}
