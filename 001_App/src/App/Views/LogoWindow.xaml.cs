namespace App.Views
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for LogoWindow.xaml
    /// </summary>
    public sealed partial class LogoWindow : global::System.Windows.Window
    {
        public LogoWindow()
        {
            this.InitializeComponent();
            // A logo file at LogoPath takes precedence over the built-in image; a failed load
            // falls back to it.
            if (File.Exists(LogoWindow.LogoPath))
            {
                this.LoadCustomLogo();
                return;
            }
            this.LoadDefaultLogo();
        }

        private static readonly string LogoPath = Path.Combine(DispatcherProvider.bnm(), StringTable.blv(739808350), StringTable.blv(739808332), StringTable.blv(739889386));

        private void LoadCustomLogo()
        {
            try
            {
                // Size comes from the loaded image, so the custom logo is shown at its own
                // dimensions.
                BitmapImage bitmapImage = new BitmapImage(new Uri(LogoWindow.LogoPath));
                this.SetLogo(bitmapImage, bitmapImage.Width, bitmapImage.Height);
            }
            catch (Exception ex)
            {
                Logger.fif(StringTable.blv(739889309) + ex.Message);
                this.LoadDefaultLogo();
            }
        }

        private void LoadDefaultLogo()
        {
            try
            {
                System.Drawing.Bitmap bitmap = LogoWindow.LoadResourceBitmap(StringTable.blv(739889321));
                // The System.Drawing bitmap is converted to PNG in memory because WPF cannot show
                // it directly.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    // The stream must be rewound after Save or BitmapImage would read from its
                    // end.
                    memoryStream.Position = 0L;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad decodes fully during EndInit, so the image survives disposal of the
                    // stream at the end of the using block.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    this.SetLogo(bitmapImage, bitmap.Width, bitmap.Height);
                }
            }
            catch (Exception ex)
            {
                Logger.fif(StringTable.blv(739889265) + ex.Message);
            }
            // Brand text is shown only for brand ID 0, and also when loading the image failed; a
            // non-numeric ID throws here.
            if (int.Parse(LocalizationResources.AppResources.ClientBrandID) == 0)
            {
                this.BrandTextBlock.Visibility = Visibility.Visible;
            }
        }

        private void SetLogo(BitmapImage image, double width, double height)
        {
            this.LogoImage.Width = width;
            this.LogoImage.Height = height;
            this.LogoImage.Source = image;
        }

        private static System.Drawing.Bitmap LoadResourceBitmap(string resourceName)
        {
            Assembly assembly = typeof(LocalizationResources.AppResources).Assembly;
            // Resource names are looked up in lower case.
            string text = resourceName.ToLowerInvariant();
            global::System.Resources.ResourceManager resourceManager = new global::System.Resources.ResourceManager(new AssemblyName(assembly.FullName).Name + StringTable.blv(739889154), assembly);
            System.Drawing.Bitmap result;
            using (global::System.IO.UnmanagedMemoryStream unmanagedMemoryStream = resourceManager.GetStream(text))
            {
                // The Bitmap is copied while the stream is still open, because GDI+ reads the
                // stream for the bitmap's lifetime.
                using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(unmanagedMemoryStream))
                {
                    result = new System.Drawing.Bitmap(streamBitmap);
                }
            }
            return result;
        }
    }
}
