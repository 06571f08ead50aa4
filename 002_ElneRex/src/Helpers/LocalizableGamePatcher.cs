using System.Linq;
using Fenberia.Data;
using GameUpdateService;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// The US4 updater working in a given language: the game's language of that code, with its voice pack code.
    /// </summary>
    public class LocalizableGamePatcher : US4GameUpdater
    {
        public LocalizableGamePatcher(Game game, string appLanguageCode, string customSoundLanguageCode) : base(game)
        {
            AppLanguage = game.AppLanguages.FirstOrDefault(l => l.Code == appLanguageCode);
            CustomSoundLanguageCode = customSoundLanguageCode;
        }

        public string CustomSoundLanguageCode { get; }
    }
}
