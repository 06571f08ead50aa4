using AldeNo;
using Fenberia.Data;
using GalaSoft.MvvmLight.Messaging;
using NP.Sdk.Config;
using System;
using System.Collections.Generic;

namespace ElneRex.Validator
{
    public class GameRatingAgeValidator
    {
        /// <summary>
        /// 게임 연령 등급에 따라 필요한 필터 정보가 저장된 변수  key = 게임 연령 등급   value = 필터 메세지
        /// </summary>
        private Dictionary<int, string> filtersForgameRatingAge = new Dictionary<int, string>();
        /// <summary>
        /// 사람들을 분류하는 기준이 되는 나이.
        /// </summary>
        private int standardAgeForDivision;

        /// <summary>
        /// 필터 문구를 만들 게임 연령 등급 목록
        /// </summary>
        private readonly List<int> gameRatingAgeList = new List<int>
        {
            ServerConfig.GameRating.AGE_5_UP,              
            ServerConfig.GameRating.AGE_15_UP,
            ServerConfig.GameRating.AGE_18_UP
        };

        /// <summary>
        /// 국가별 필터 메세지
        /// </summary>
        private static string ServiceRegionFilter = @"
        {0} server message, you specified an invalid gameRatingage: {1}.
        Change the paramentage(gameRatingage: {1})
        Otherwise the logic of ElneRex will be invalid";

        public static GameRatingAgeValidator Instance { get; private set; }

        static GameRatingAgeValidator()
        {
            // The static constructor runs once, on first use of the type. If it throws, as
            // FilterInitialize does for any region other than KOR, every later access fails with
            // TypeInitializationException.
            Instance = new GameRatingAgeValidator();
        }

        private GameRatingAgeValidator()
        {
            FilterInitialize();
        }
      
        /// <summary>
        /// 사용하는 서버에 따른 데이터를 구할 때 필요한 정보들을 초기화한다.
        /// </summary>
        private void FilterInitialize()
        {
            // Only KOR is handled. The adult age and the notices are set together here, so a new
            // region must set both.
            switch (LauncherService.Instance.ServiceRegion.Type)
            {
                case ServiceRegionType.KOR:
                    standardAgeForDivision = ServerConfig.GameRating.STANDARDAGE_18_UP;
                    FilterInitForKor(gameRatingAgeList);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 등급에 따른 필터 문구 초기화.
        /// </summary>
        private void FilterInitForKor(List<int> kindOfServer)
        {
            var serviceRegion = LauncherService.Instance.ServiceRegion;
            foreach (var attributeValue in kindOfServer)
            {
                // This skips a rating that is listed twice, so Add never throws on a duplicate
                // key.
                if (filtersForgameRatingAge.ContainsKey(attributeValue) == false)
                {
                    // The formatted text, with the region and the rating filled in, is the key for
                    // the localized lookup. It is not shown to the user.
                    var tempString = string.Format(ServiceRegionFilter, serviceRegion, attributeValue);
                    string filter = LocalizationManager.GetString(tempString);
                    filtersForgameRatingAge.Add(attributeValue, filter);
                }
            }
        }

        /// <summary>
        /// 사용자와 게임의 나이 등급을 비교해서, 사용자의 연령대와 등급에 따른 필터 메세지를 반환한다.
        /// </summary>
        /// <param name="blockingMessage">blockingMessage가 null값인 경우 게임이 실행 가능한 것이고, null값이 아닌 경우 게임이 실행 불가능한 것이다.</param>
        /// <returns>최종 결과값이 false면 게임 실행 불가, true면 게임 실행 가능.</returns>
        public bool ValidateUserAge(int userAge, int gameRatingAge, out string blockingMessage)
        {
            // An equal age passes. For example, age 15 may start a game rated 15.
            if (userAge < gameRatingAge)
            {
                // A missed TryGetValue leaves filter null rather than empty. IsNullOrEmpty below
                // handles both cases.
                var filter = string.Empty;

                //Server에서 key값으로 주는 값之外의 경우, Exception을 일으키지 않기 위한 예외처리문.
                if (filtersForgameRatingAge.ContainsKey(gameRatingAge) == false
                    || filtersForgameRatingAge.TryGetValue(gameRatingAge, out filter) == false)
                {
                    // This only logs an unknown rating. The player is still blocked, with the
                    // default message.
                    Logger.Instance.Error("We can not find FilterApp. kindOfServer is " + gameRatingAge);
                }
                string tempString = LocalizationManager.Strings.GameRatingBlockMessage;
                // The combined notice is used only when both parts have text. Otherwise the
                // default message is the fallback, so blockingMessage is never null on this path.
                if (string.IsNullOrEmpty(filter) == false && string.IsNullOrEmpty(tempString) == false)
                {
                    blockingMessage = string.Concat(tempString, " \n ", filter);
                }
                else
                {
                    blockingMessage = LocalizationManager.Strings.GameRatingDefaultMessage;
                }
                return false;
            }
            else
            {
                blockingMessage = null;
                return true;
            }
        }

        /// <summary>
        /// 기준 나이 이상이면 true
        /// </summary>
        /// <param name="userAge">user age</param>
        public bool IsAdult(int userAge)
        {
            // The boundary is inclusive. With a standard age of 18, age 18 counts as adult.
            return userAge >= standardAgeForDivision;
        }
    }
}
