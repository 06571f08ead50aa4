using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace Fenberia.Controls.Util
{
    /// <summary>
    /// The language the program's resources are read in. ChangeResource switches the UI culture
    /// (of this thread and of threads started later) and tells bindings to read again.
    /// </summary>
    public class DynamicResource : INotifyPropertyChanged
    {
        private object value;

        public static DynamicResource Instance { get; } = new DynamicResource();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Locale { get; private set; }

        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>
        /// Accepts "ko-KR" as well as "ko_KR".
        /// </summary>
        public void ChangeResource(string locale)
        {
            var culture = new CultureInfo((locale ?? string.Empty).Replace('_', '-'));
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Locale = culture.Name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
