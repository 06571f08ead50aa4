/*
 * A Chromium browser control that keeps its own list of visited pages and a cursor into that list,
 * and drives back, forward and refresh from them. Pages join the list through NavigateOrOpenNewTab
 * or AddHistory, which move the cursor to the last entry. GoBack, GoForward and RefreshBrowser
 * record a pending command and load the chosen entry, but only UpdateNavigationState, called once
 * that page has loaded, moves the cursor. Entries flagged for sign-on load the common login
 * address instead of their own, and every target passes through QueryParameterProvider.Built
 * before loading.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using ElneRex.Models;
using ElneRex.Services;

namespace ElneRex.Controls
{
    public class NavigationWebBrowser : CefSharp.WinForms.ChromiumWebBrowser
    {
        public static string BlankUrl= "about:blank";

        private readonly INavigationHistory navigationHistory;

        /// <summary>
        /// Cursor into History; AddHistory, RemoveHistory and ExtractOrderCompleteUrls reset it to
        /// Count - 1, which is -1 once the history is empty.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Command that is pending until the next load completes; UpdateNavigationState reads it
        /// and puts it back to Navigation.
        /// </summary>
        private NavigationCommands navigationCommand;

        public NavigationWebBrowser() : base(BlankUrl)

        {
            navigationHistory = new NavigationHistory();
        }

        public INavigationHistory History { get { return navigationHistory; } }


        public int CurrentIndex { get => currentIndex; private set => currentIndex = value; }
        public NavigationCommands NavigationCommand { get => navigationCommand; set => navigationCommand = value; }


        public void RemoveHistory(string url)
        {
            History.Remove(url);
            LogHistoryStatus();
        }

        public bool ExistsHistoryUrl(string url)
        {
            return History.Exists(url) ? true : false;
        }

        public NavigationUrl GetNavigationUrl(string url)
        {
            return History.GetNavigationUrl(url);
        }

        public void AddHistory(string url, bool isSsoUrl = false)
        {
           
            // The first page is always added; a later one is skipped when it equals the page at
            // the cursor, so reloading the current page adds no duplicate, and nothing is added
            // when the cursor entry is null.
            if (History.Count <= 0 )
            {
                History.Add(new NavigationUrl(url, isSsoUrl));
            }
            else
            {
                var currentUrl = History.GetNavigationUrlAt(CurrentIndex);

                if (currentUrl != null)
                {
                    if (!url.Equals(History.GetNavigationUrlAt(CurrentIndex).Url))
                    {
                        History.Add(new NavigationUrl(url, isSsoUrl));
                    }
                }

            }

            LogHistoryStatus();
        }

        public void ClearHistory()
        {
            CurrentIndex = 0;
            NavigationCommand = NavigationCommands.Navigation;
            History.Clear();
        }

       


        public bool CanGoBack
        {
            get
            {
                // With the cursor at 0 this is false; with 3 entries and the cursor at 2 it is
                // true.
                if (CurrentIndex - 1 >= 0 && History.Count > 0)
                    return true;

                return false;
            }

        }
        public bool CanGoForward
        {
            get
            {
                // With 4 entries and the cursor at 1, 3 > 1 gives true; with the cursor at 3 it
                // gives false.
                if (History.Count - 1 > CurrentIndex)
                    return true;
                return false;
            }
        }

        public void GoBack()
        {
            NavigationUrl url = History.GetPreviousUrl(CurrentIndex);

            if(url == null)
                return;

            // The cursor stays on the page being left until UpdateNavigationState decrements it
            // after the load.
            NavigationCommand = NavigationCommands.Back;
            Load(url.Url, url.IsSsoRequired);

        }

        public void GoForward()
        {
            NavigationUrl url = History.GetNextUrl(CurrentIndex);

            if (url == null)
                return;

            NavigationCommand = NavigationCommands.Forward;
            Load(url.Url, url.IsSsoRequired);
        }

        public void RefreshBrowser()
        {
            if (History.GetNavigationUrlAt(CurrentIndex) == null)
                return;

            NavigationCommand = NavigationCommands.Refresh;
            Load(History.GetNavigationUrlAt(CurrentIndex).Url, 
                            History.GetNavigationUrlAt(CurrentIndex).IsSsoRequired);
            
        }

        

        // forward - swap 가 가능했으나 다른 컨텐츠를 로딩하였을 경우 있었던 forward 히스토리는 지워지도록합니다.
        public void RemoveExtantUrls()
        {
            if (!CanGoForward)
                return;

            if (History.Count <= CurrentIndex + 1)            
                return;
            
            // With 5 entries and the cursor at 1, index is 2 and 3 entries are removed, leaving 2.
            int index = CurrentIndex + 1;

            History.RemoveRange(index, (History.Count - index));
        }
        /// <summary>
        /// Because this is async void, callers carry on before the query parameters are built. A
        /// null result from Built keeps the unmodified target, and a target that is not an absolute
        /// URI loads nothing.
        /// </summary>
        async void Load(string url, bool isSsoUrl)
        {
            string targetUrl = isSsoUrl ?
                                QueryParameterProvider.SsoCommonLoginUrl : url ;

            targetUrl = await QueryParameterProvider.Built(targetUrl, false) ?? targetUrl;

            if (Uri.TryCreate(targetUrl, UriKind.Absolute, out Uri src))
            {

                base.Load(targetUrl);
            }


        }

        /// <summary>
        /// Loads url as a page that needs no sign-on, through the same parameter-building path as
        /// history loads.
        /// </summary>
        public void Load(string url)
        {
            Load(url, false);
        }
       
        public static bool IsEmptyOrBlank(string url)
        {
            return (String.IsNullOrWhiteSpace(url) || url.Equals(BlankUrl));
        }

        private void LogHistoryStatus()
        {
            // Moves the cursor to the last entry after the history changes.
            CurrentIndex = History.Count - 1;
        }

        public void DecrementHistoryCurrentIndex()
        {
            CurrentIndex = CurrentIndex - 1;
        }

        public void IncrementHistoryCurrentIndex()
        {
            CurrentIndex = CurrentIndex + 1;
        }

        /// <summary>
        /// Once a page has loaded, moves the cursor by the Back or Forward command that loaded it.
        /// </summary>
        public void UpdateNavigationState()
        {
            if (NavigationCommand == NavigationCommands.Back)
                DecrementHistoryCurrentIndex();
            else if (NavigationCommand == NavigationCommands.Forward)
                IncrementHistoryCurrentIndex();

            // Resetting the command keeps loads started elsewhere from shifting the cursor.
            NavigationCommand = NavigationCommands.Navigation;
        }


        public void ExtractOrderCompleteUrls()
        {
            History.ExtractOrderCompleteUrls();
            
            LogHistoryStatus();
        }



        /// <summary>
        /// Raised when a link click or a form post adds a page to the back stack.
        /// </summary>
        public event EventHandler GoBackStackAdded;

        public void InvokeGoBackStackAddedEvent()
        {
            GoBackStackAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A page opened in place joins the history, dropping the forward entries (the handler then
        /// lets it load); a page to be opened outside goes to the system browser.
        /// </summary>
        public void NavigateOrOpenNewTab(string url, bool isPopup)
        {
            // An outside page goes to the launcher and leaves the history and the cursor
            // unchanged.
            if (isPopup)
            {
                ElneRex.CefHandlers.LauncherHelpers.LaunchUrl(url);
                return;
            }

            // The blank start page is no page to go back to.
            if (IsEmptyOrBlank(url))
                return;

            // Forward entries go before the new page is added. With A, B, C and the cursor at A,
            // opening D removes B and C and appends D, which leaves the cursor at 1.
            RemoveExtantUrls();
            AddHistory(url);
        }
    }
}
