/*
 * Holds one visited address with its single sign-on flag, both fixed at construction, plus an
 * order-complete flag that NavigationHistory.ExtractOrderCompleteUrls uses to drop entries.
 */
namespace ElneRex.Models
{
    public class NavigationUrl
    {
        private readonly string _url;
        private readonly bool _isSsoRequired;
        private bool _isOrderCompleteUrl;

        public NavigationUrl(string url, bool isSsoRequired)
        {
            _url = url;
            _isSsoRequired = isSsoRequired;
            // Starts false; only the property setter can mark the entry as order-complete.
            _isOrderCompleteUrl = false;
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        public bool IsSsoRequired
        {
            get
            {
                return _isSsoRequired;
            }
        }

        public bool IsOrderCompleteUrl
        {
            get
            {
                return _isOrderCompleteUrl;
            }
            set
            {
                _isOrderCompleteUrl = value;
            }
        }

        /// <summary>True once the page at this address finished loading.</summary>
        public bool IsLoaded { get; set; }
    }
}
