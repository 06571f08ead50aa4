/*
 * Holds the active localized resource set, shared through the static Instance. ChangeResource
 * loads a publisher's resource assembly, sets the calling thread's cultures, records the game id
 * and image folder, then raises LanguageChanged. Afterwards the indexer returns strings from that
 * assembly or, for object lookups, the path of an image file chosen by game id, publisher and UI
 * culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using AldeNo;

namespace ElneRex.Models
{
    public class L10NResource
    {
        public static L10NResource Instance { get; private set; }
        public ResourceManager ResourceManager { get; private set; }

        /// <summary>
        /// ResourceManager stays null until ChangeResource runs, so a string lookup before that
        /// throws; a type matching neither constant yields null.
        /// </summary>
        public object this[string type, string key]
        {
            get
            {
                if (type == Res.ResString_)
                    return ResourceManager.GetString(key);
                else if (type == Res.ResObject_)
                    return GetResObj(key);
                else return null;
            }
        }

        public string CurrentGameId { get; private set; }
        public string ImagePathByPublisher { get; private set; }

        static L10NResource()
        {
            Instance = new L10NResource();
        }

        public L10NResource()
        {

        }

        public void ChangeResource(string publisher, string culture, string gameId = null)
        {
            var asm = System.Reflection.Assembly.LoadFrom($"{Res.PUBLISHER_RESOURCES_PATH}{publisher}{Res.RESOURCE_FILE_NAME}");
            var resourceManager = new ResourceManager(Res.PUBLISHER_RESOURCE_CLASS_PATH, asm);

            // Only the calling thread's cultures change, and GetResObj reads CurrentUICulture, so
            // lookups on other threads keep their own culture in the path.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            CurrentGameId = gameId;
            ImagePathByPublisher = $"{Res.PUBLISHER_RESOURCES_PATH}{publisher}{Res.IMAGE_FOLDER}";

            // Assigned, along with the game id and image path, before the event fires, so
            // LanguageChanged handlers already see the new resources.
            ResourceManager = resourceManager;

            OnLanguageChanged();
        }
        
        private string GetResObj(string key)
        {
            string[] files = Res.ImageFileExtensions;
            string default_path = System.IO.Path.Combine(CysaNo.AppInfo.Current.ExeFolder, $"Resources\\DefaultResources\\{CurrentGameId}");
            
            Logger.Instance.Info($"Found a reference to a relative resource object, {default_path}");

            try
            {
                // The publisher-specific image wins. With culture ko-KR, the file checked is
                // default_path + ImagePathByPublisher + \ko-KR\ + key. Only if it is missing is
                // the default image folder tried.
                if (SilentSystemCheck($"{default_path}{ImagePathByPublisher}\\{Thread.CurrentThread.CurrentUICulture}\\{key}"))
                {
                    // key doubles as the search pattern, and the first match is returned.
                    files = Directory.GetFiles($"{default_path}{ImagePathByPublisher}\\{Thread.CurrentThread.CurrentUICulture}\\", key);
                }
                else if (SilentSystemCheck($"{default_path}{Res.DEFAULT_IMAGE_PATH}{Thread.CurrentThread.CurrentUICulture}\\{key}"))
                {
                    files = Directory.GetFiles($"{default_path}{Res.DEFAULT_IMAGE_PATH}{Thread.CurrentThread.CurrentUICulture}\\", key);
                }
                else
                {
                    // Neither file exists, so the empty exception is logged and rethrown to the
                    // indexer's caller.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(ex.Message);
                throw;
            }

            if (files.Length == 0)
                return null;

            return files[0];
        }

        private bool SilentSystemCheck(string src)
        {
            return File.Exists(src);
        }

        public event EventHandler LanguageChanged;

        private void OnLanguageChanged()
        {
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
