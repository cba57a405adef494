/*
 * Shows the splash logo: custom_logo.png under the base directory's Resources/Materials folder
 * when that file exists, otherwise logo.png from the embedded resources of the assembly holding
 * AppResources. A custom logo that fails to load is logged and replaced by the default.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using LocalizationResources;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public sealed partial class SplashWindow : Window
    {
        private static readonly string customLogoPath = Path.Combine(AppPaths.GetBaseDirectory(), "Resources", "Materials", "custom_logo.png");

        public SplashWindow()
        {
            InitializeComponent();

            if (File.Exists(customLogoPath))
            {
                LoadCustomLogo();
            }
            else
            {
                LoadDefaultLogo();
            }
        }

        private void LoadCustomLogo()
        {
            try
            {
                // A BitmapImage's Width and Height are in device-independent units, whereas the
                // default path passes the System.Drawing bitmap's pixel size.
                var logoBitmap = new BitmapImage(new Uri(customLogoPath));
                SetLogo(logoBitmap, logoBitmap.Width, logoBitmap.Height);
                // Returning here skips the fallback, and with it the brand text check in
                // LoadDefaultLogo.
                return;
            }
            catch (Exception ex)
            {
                AppLog.Write("Failed to load custom logo: " + ex.Message);
            }

            LoadDefaultLogo();
        }

        private void LoadDefaultLogo()
        {
            BitmapImage bi;
            Bitmap defaultLogo = LoadBitmap("logo.png");
            MemoryStream ms = new MemoryStream();
            try
            {
                // The System.Drawing bitmap is re-encoded as PNG into memory so WPF can decode it
                // as an ImageSource; Position is reset so decoding starts at the first byte.
                defaultLogo.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = ms;
                // OnLoad makes EndInit read the whole stream, so disposing ms in the finally block
                // leaves the image intact.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                SetLogo(bi, defaultLogo.Width, defaultLogo.Height);
            }
            finally
            {
                ms.Dispose();
            }

            // Int32.Parse throws if ClientBrandID is not an integer; the brand text is shown only
            // when it parses to 0.
            if (Int32.Parse(AppResources.ClientBrandID) == 0)
            {
                BrandTextBlock.Visibility = Visibility.Visible;
            }
        }

        private void SetLogo(System.Windows.Media.Imaging.BitmapImage bi, double width, double height)
        {
            SplashImage.Width = width;
            SplashImage.Height = height;
            SplashImage.Source = bi;
        }

        private static Bitmap LoadBitmap(string name)
        {
            Assembly assembly = typeof(AppResources).Assembly;
            string lowercaseName = name.ToLowerInvariant();
            // The resource base name is the assembly's simple name plus ".Properties.Resources",
            // and the lookup key is the lowercased name.
            System.Resources.ResourceManager rsManager = new System.Resources.ResourceManager($"{(new AssemblyName(assembly.FullName).Name)}.Properties.Resources", assembly);
            using (UnmanagedMemoryStream uMemoryStream = rsManager.GetStream(lowercaseName))
            {
                // The Bitmap is built and copied while the stream is still open, before the using
                // block disposes it.
                using (Bitmap streamBitmap = new Bitmap(uMemoryStream))
                {
                    return new Bitmap(streamBitmap);
                }
            }
        }
    }
}
