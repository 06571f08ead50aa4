// Stand-in for the third-party service apps the launcher promotes: a service is installed when its program file is in
// {InstallRoot}/{Name}/; a promotion of it is needed while it is not installed. Install and IsPromoting are the
// user's pick and the offer shown, with change notification.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace ThirdPartyService
{
    public interface IThirdPartyService
    {
        string Name { get; }

        Task<bool> IsInstalledAsync();
    }

    public abstract class InstalledProgramService : IThirdPartyService
    {
        /// <summary>Folder holding one folder per service; the local application data folder unless set.</summary>
        public static string InstallRoot { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        protected InstalledProgramService(string name, string programFile)
        {
            Name = name;
            ProgramFile = programFile;
        }

        public string Name { get; }

        public string ProgramFile { get; }

        public Task<bool> IsInstalledAsync()
        {
            return Task.Run(() => File.Exists(Path.Combine(InstallRoot, Name, ProgramFile)));
        }
    }

    public class BuffToon : InstalledProgramService
    {
        public BuffToon() : base(nameof(BuffToon), "BuffToon.exe") { }
    }

    public class NCComix : InstalledProgramService
    {
        public NCComix() : base(nameof(NCComix), "NCComix.exe") { }
    }

    public class PromotionService<T> : INotifyPropertyChanged where T : IThirdPartyService
    {
        private bool _install;
        private bool _isPromoting;

        public PromotionService(T service)
        {
            Service = service;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Service { get; }

        public bool Install
        {
            get => _install;
            set => Set(ref _install, value, nameof(Install));
        }

        public bool IsPromoting
        {
            get => _isPromoting;
            set => Set(ref _isPromoting, value, nameof(IsPromoting));
        }

        public async Task<bool> NeedPromotionAsync()
        {
            return !await Service.IsInstalledAsync();
        }

        private void Set(ref bool field, bool value, string name)
        {
            if (field == value)
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
