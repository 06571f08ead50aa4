/*
 * Maps popup URLs to fixed window sizes. A static table pairs regular expressions with sizes. The
 * lookup returns the size for the first pattern that matches, or the 800 by 600 default together
 * with false when none matches.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElneRex.CefHandlers
{
    public static class ThirdPartyPopupFeatures
    {
        // 기본값
        public static readonly Size DefaultPopupSize = new Size(800, 600);

        private static readonly Size DeptCoinPopupSize = new Size(500, 840);

        public static readonly Size BufftoonPaymentSize = new Size(1040, 800);

        private static readonly Size SignInSize = new Size(480, 720);

        private static readonly Size PartnerSignInSize = new Size(400, 514);

        /// <summary>
        /// Several patterns share one size constant, so changing a constant resizes every URL that
        /// uses it. The keys are Regex instances, so lookup scans them with IsMatch rather than
        /// hashing the URL.
        /// </summary>
        public static readonly Dictionary<Regex, Size> CommonUrlPatternToSize = new Dictionary<Regex, Size>
        {
            { new Regex("(^https://k3.gnjoy.*/deptcoin/main/charge/).*"), DeptCoinPopupSize },
            { new Regex("(^https://k3.gnjoy.*/deptcoin/main/favorable/).*"), DeptCoinPopupSize },
            { new Regex("(^https://k3.gnjoy.*/buttoon/payments/new*)"), BufftoonPaymentSize },
            { new Regex("(^https://k3.gnjoy.*/oauth/naver_login/*)"), SignInSize },
            { new Regex("(^https://k3.gnjoy.*/oauth/kakao_login/*)"), SignInSize },
            { new Regex("(^https://w*.dn.our.battlecats.jp/*/oauth/naver_login/*)"), PartnerSignInSize },
            { new Regex("(^https://w*.dn.our.battlecats.jp/*/oauth/kakao_login/*)"), PartnerSignInSize },
            { new Regex("(^https://w*.dn.our.battlecats.jp/*/*/oauth/naver_login/*)"), PartnerSignInSize },
            { new Regex("(^https://w*.dn.our.battlecats.jp/*/*/oauth/kakao_login/*)"), PartnerSignInSize }
        };

        /// <summary>
        /// 처리가 가능한 url여부, 적합한 팝업 사이즈를 반환한다. 실패시 기본값 반환
        /// </summary>
        public static bool TryGetDesirableSizeForCommon(string url, out Size popupSize)
        {
            return TryGetDesirableSize(url, CommonUrlPatternToSize, out popupSize);
        }

        /// <summary>
        /// 원하는 셋에서 웹 URL 비교해서 Size 가져오기,실패시 기본값 반환
        /// </summary>
        public static bool TryGetDesirableSize(string url, Dictionary<Regex, Size> map, out Size popupSize)
        {
            // Keys are tested in the dictionary's enumeration order, and the first match wins when
            // more than one pattern matches. The url must not be null, because Regex.IsMatch
            // throws ArgumentNullException on null.
            Regex processSizeRegExpPattern = map.Keys.FirstOrDefault(r => r.IsMatch(url));
            if (processSizeRegExpPattern == null)
            {
                popupSize = DefaultPopupSize;
                return false;
            }
            // The matched Regex instance is itself the key. Regex uses reference equality, so this
            // indexer lookup always finds the entry.
            popupSize = map[processSizeRegExpPattern];
            return true;
        }
    }
}
