using System.Windows.Controls;

namespace App
{
    internal sealed partial class BrandingHeader : UserControl
    {
        public BrandingHeader()
        {
            InitializeComponent();
            SubtitleText.Text = AppEnvironment.HeaderSubtitle;
            TitleText.Text
                = LocalizationResources.AppResources.CompanyAndControlCenterDisplayName;
        }
    }
}
