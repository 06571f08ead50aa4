using JetBrains.Annotations;
using System;
using System.Collections.Specialized;
using System.Web;

namespace ElneRex.Services
{
    /// <summary>
    /// 웹 요청 문맥을 정의합니다.
    /// </summary>
    public class WebRequestContext
    {
        /// <summary>
        /// 웹 요청 URI를 가져옵니다.
        /// </summary>
        private readonly Uri _uri;

        /// <summary>
        /// 웹 요청 URI 쿼리 스트링 컬렉션을 가져옵니다.
        /// </summary>
        private readonly NameValueCollection _collection;

        /// <summary>
        /// <see cref="WebRequestContext"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="url">웹 요청 URI</param>
        /// <exception cref="ArgumentNullException"><paramref name="url"/>이 null입니다.</exception>
        public WebRequestContext([NotNull] string url)
        {
            // An empty address fails here as ArgumentNullException rather than as a Uri format
            // error.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            // This throws UriFormatException for relative or malformed addresses, so url must be
            // absolute.
            _uri = new Uri(url);
            _collection = HttpUtility.ParseQueryString(_uri.Query);
        }

        /// <summary>
        /// <see cref="WebRequestContext"/> 개체의 초기 값을 가져옵니다.
        /// </summary>
        public static readonly WebRequestContext Default = new WebRequestContext("about:blank");

        /// <summary>
        /// 웹 요청 URI를 가져옵니다.
        /// </summary>
        public Uri Uri => _uri;

        /// <summary>
        /// 웹 요청 URI 쿼리 스트링 컬렉션을 가져옵니다.
        /// </summary>
        public NameValueCollection Collection => _collection;

        /// <summary>
        /// URI 쿼리스트링에서 값을 가져옵니다.
        /// </summary>
        /// <param name="key">문자열 인덱서를 기반으로 포맷된 매개 변수 이름</param>
        /// <returns><paramref name="key"/>를 찾으면 해당값을 반환하고, 그렇지 않으면 null을 반환</returns>
        public string GetParameter([NotNull] string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            // A missing key gives null, and a key that repeats gives its values joined by commas.
            return Collection.Get(key);
        }
    }
}
