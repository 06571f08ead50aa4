using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fenberia.Controls
{
    /// <summary>
    /// Images chosen by service region, bound as [key] (e.g. {Binding [Logo], Source={StaticResource
    /// DImgRes}}). A key is read from Images/&lt;region&gt;/ beside the program, then from Images/; a
    /// missing image is a blank placeholder.
    /// </summary>
    public class DynamicImageResource : INotifyPropertyChanged
    {
        private static readonly ImageSource Blank = CreateBlank();
        private string serviceRegion = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                    return Blank;
                string file = Path.HasExtension(key) ? key : key + ".png";
                string folder = Path.Combine(AppContext.BaseDirectory, "Images");
                foreach (string path in new[] { Path.Combine(folder, serviceRegion, file), Path.Combine(folder, file) })
                {
                    if (File.Exists(path))
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.UriSource = new Uri(path);
                        image.EndInit();
                        image.Freeze();
                        return image;
                    }
                }
                return Blank;
            }
        }

        /// <summary>
        /// Selects the service region's images; bindings to the keys are refreshed.
        /// </summary>
        public void Init(string serviceRegion)
        {
            this.serviceRegion = serviceRegion ?? string.Empty;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Binding.IndexerName));
        }

        private static ImageSource CreateBlank()
        {
            var blank = BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
            blank.Freeze();
            return blank;
        }
    }
}
