// Stand-in for FirstFloor.ModernUI (FirstFloor.ModernUI.Presentation), with the members this project calls:
// the view-model base, the menu links and the appearance settings that ThemeSettings and AppearanceSettings use.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace FirstFloor.ModernUI.Presentation
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A menu entry: a caption and the page it opens.</summary>
    public class Link : NotifyPropertyChanged
    {
        private string displayName;
        private Uri source;

        public string DisplayName
        {
            get { return displayName; }
            set { if (displayName != value) { displayName = value; OnPropertyChanged(nameof(DisplayName)); } }
        }

        public Uri Source
        {
            get { return source; }
            set { if (source != value) { source = value; OnPropertyChanged(nameof(Source)); } }
        }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }

    /// <summary>A named group of menu links.</summary>
    public class LinkGroup : NotifyPropertyChanged
    {
        private string displayName;

        public string DisplayName
        {
            get { return displayName; }
            set { if (displayName != value) { displayName = value; OnPropertyChanged(nameof(DisplayName)); } }
        }

        private string groupName;

        /// <summary>The menu group's key: groups are shown by it.</summary>
        public string GroupName
        {
            get { return groupName; }
            set { if (groupName != value) { groupName = value; OnPropertyChanged(nameof(GroupName)); } }
        }

        public LinkCollection Links { get; } = new LinkCollection();
    }

    public class LinkGroupCollection : ObservableCollection<LinkGroup>
    {
    }

    public enum FontSize
    {
        Large,
        Small
    }

    /// <summary>
    /// The application's theme, accent colour and font size. Setting them changes the application resources
    /// (the theme dictionary, the "AccentColor" and "Accent" resources) and raises PropertyChanged.
    /// </summary>
    public class AppearanceManager : NotifyPropertyChanged
    {
        public static AppearanceManager Current { get; } = new AppearanceManager();

        private Uri themeSource;
        private FontSize fontSize = FontSize.Large;
        private Color accentColor = Color.FromRgb(0x1b, 0xa1, 0xe2);

        public Uri ThemeSource
        {
            get { return themeSource; }
            set
            {
                if (value == null || value.Equals(themeSource)) return;
                var resources = Application.Current?.Resources;
                if (resources != null)
                {
                    var old = resources.MergedDictionaries.FirstOrDefault(d => d.Source != null && d.Source.Equals(themeSource));
                    if (old != null) resources.MergedDictionaries.Remove(old);
                    resources.MergedDictionaries.Add(new ResourceDictionary { Source = value });
                }
                themeSource = value;
                OnPropertyChanged(nameof(ThemeSource));
            }
        }

        public FontSize FontSize
        {
            get { return fontSize; }
            set { if (fontSize != value) { fontSize = value; OnPropertyChanged(nameof(FontSize)); } }
        }

        public Color AccentColor
        {
            get { return accentColor; }
            set
            {
                if (accentColor == value) return;
                accentColor = value;
                var resources = Application.Current?.Resources;
                if (resources != null)
                {
                    resources["AccentColor"] = value;
                    resources["Accent"] = new SolidColorBrush(value);
                }
                OnPropertyChanged(nameof(AccentColor));
            }
        }
    }
}
