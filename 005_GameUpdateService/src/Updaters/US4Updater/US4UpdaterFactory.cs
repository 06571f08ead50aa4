/*
 * Maps an UpdateMode to a new updater instance, so each call returns a fresh object that the
 * caller initializes, subscribes to and starts.
 */
using Fenberia.Data.Models.Update;
using GameUpdateService.Updaters.US4Updater.US4UpdateMode;

namespace GameUpdateService.Updaters.US4Updater
{
    class US4UpdaterFactory
    {
        public static IUS4Updater Creator(UpdateMode type)
        {
            IUS4Updater updater;
            switch (type)
            {
                case UpdateMode.LevelUpdate:
                    updater = new US4LevelUpdate();
                    break;
                case UpdateMode.DirectUpdate:
                    updater = new US4DirectUpdate();
                    break;
                case UpdateMode.SequentialUpdate:
                    updater = new US4SequentialUpdate();
                    break;
                case UpdateMode.SeparateUpdate:
                    updater = new US4SeparateUpdate();
                    break;
                case UpdateMode.FileCheckUpdate:
                    updater = new US4FileCheckUpdate();
                    break;
                case UpdateMode.LanguagePackageUpdate:
                    updater = new US4LanguagePackageUpdate();
                    break;
                // None and any mode without its own case get a direct updater, though US4Updater
                // never asks for None.
                default:
                    updater = new US4DirectUpdate();
                    break;
            }

            return updater;
        }
    }
}
