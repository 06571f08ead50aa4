/*
 * Supplies the sign-in window's window state and social-login visual state as bindable properties,
 * and builds the list of publish regions a game may choose. A fresh list of five regions is
 * filtered by the game's identifiers, and International entries always survive that filter.
 */
using Fenberia.Data;
using Fenberia.Data.Enums;
using Fenberia.Data.Models;
using System.Collections.Generic;
using System.Windows;

namespace ElneRex.ViewModels
{
    /// <summary>
    /// サインインWindow用ViewModel
    /// </summary>
    public partial class SignInWindowViewModel : LauncherViewModelBase
    {
        public WindowState SignInWindowState
        {
            get => signInWindowState;
            // The setter routes through the base Set helper with the backing field, as the other
            // property does.
            set => Set(() => SignInWindowState, ref signInWindowState, value);
        }

        // ソーシャルログイン画面 visualState
        public string SocialLoginVisualState
        {
            get => socialLoginVisualState;
            set => Set(() => SocialLoginVisualState, ref socialLoginVisualState, value);
        }

        /// <summary>
        /// ゲームに応じて表示可能な地域のリスト.
        /// </summary>
        static List<PublishContinentData> GetPublishContinentsForGame(Game game)
        {
            // The list is newly built on every call, so the RemoveAll below changes only this
            // copy.
            var res = BuildPublishContinentList();
            // With no game, all five regions are returned unfiltered.
            if (game == null)
            {
                return res;
            }

            // Entries for which this returns true are dropped. For example, AppId "jp" removes
            // Worldwide and keeps Japan plus the three International entries, four in all.
            res.RemoveAll((continentData)=> {
                if (continentData.Continent == PublishContinent.International)
                {
                    return false;
                }
                // This GameId drops every non-International region before AppId is checked.
                if ("mya-jp" == game.GameId)
                {
                    return true;
                }

                if (continentData.Continent == PublishContinent.Global)
                {
                    if ("jp" == game.AppId 
                    || "integrate_jp" == game.AppId
                    || "mya-jp" == game.AppId
                    )
                    {
                        return true;
                    }
                    return false;
                }
                if (continentData.Continent == PublishContinent.Japan)
                {
                    if ("global" == game.AppId
                    || "integrate" == game.AppId
                    || "location_mya" == game.AppId
                    )
                    {
                        return true;
                    }
                    return false;
                }

                // Any other continent value is kept.
                return false;

            });



            return res;
        }

        /// <summary>
        /// 地域のリストを返す.
        /// </summary>
        static List<PublishContinentData> BuildPublishContinentList()
        {
            // The order set here is the order callers receive after filtering.
            List<PublishContinentData> res = new List<PublishContinentData>();

            res.Add(new PublishContinentData() { Continent = PublishContinent.Global, CountryName = "Worldwide" });
            res.Add(new PublishContinentData() { Continent = PublishContinent.Japan, CountryName = "Japan" });
            // These three entries share one continent value and differ only by CountryName.
            res.Add(new PublishContinentData() { Continent = PublishContinent.International, CountryName = "Southeast Asia" });
            res.Add(new PublishContinentData() { Continent = PublishContinent.International, CountryName = "Southeast Asia 簡易サーバ" });
            res.Add(new PublishContinentData() { Continent = PublishContinent.International, CountryName = "ミャンマー限定モード" });
            return res;
        }
    }
}
