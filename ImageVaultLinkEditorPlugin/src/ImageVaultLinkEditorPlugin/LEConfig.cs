/*
 * Static helpers for the link editor. Most members forward to the ImageStoreNET DataFactory
 * configuration and page services. The user's interface language is resolved once per request from
 * HttpContext.Items, then a cookie, then English. That language feeds the page browser dialog
 * script and SetLanguage, so these members need a live HttpContext or an initialised DataFactory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

using ImageStoreNET.Classes.Data;

namespace ImageVaultLinkEditorPlugin
{
    public class LEConfig
    {
        public const string PARAMETER_LANG = "IVLang"; 
        /// <summary>
        /// The backing store is HttpContext.Current.Items, so it is cleared at the end of each
        /// request and shared by every caller within that request.
        /// </summary>
        private static string _currentUserLanguage { get { return HttpContext.Current.Items[PARAMETER_LANG] as string; } set { HttpContext.Current.Items[PARAMETER_LANG] = value; } } // per request
        public static string CurrentUserLanguage
        {
            get
            {
                // An empty string counts as unset, so the cookie is read. A missing cookie or
                // cookie value gives "en", and the result is cached for the rest of the request.
                if (string.IsNullOrEmpty(_currentUserLanguage))
                {
                    HttpCookieCollection cookies = HttpContext.Current.Request.Cookies;
                    if (cookies[PARAMETER_LANG] == null || cookies[PARAMETER_LANG].Value == null)
                    {
                        _currentUserLanguage = "en";
                    }else{
                        _currentUserLanguage = cookies[PARAMETER_LANG].Value;
                    }
                }
                return _currentUserLanguage;
            }
            set
            {
                HttpCookieCollection cookies = HttpContext.Current.Request.Cookies;
                // Compares with the per-request value, not the getter, so if nothing was cached
                // yet the cookie is rewritten even when the value matches. The cookie lasts one
                // day from now in server local time.
                if( cookies[ PARAMETER_LANG ] == null || value != _currentUserLanguage ){
                    HttpCookie langCookie = new HttpCookie( PARAMETER_LANG, value ); 
                    langCookie.Expires = DateTime.Now.Add( new TimeSpan( 1, 0, 0, 0 ) );
                    HttpContext.Current.Response.Cookies.Add( langCookie );
                }
                _currentUserLanguage = value;
            }
        }
        public static bool IsEPiCMS()
        {
            return true;
        }
        public static string RootDir
        {
            get
            {
                return DataFactory.Instance.IConfig.RootDir();
            }
        }
        public static string EditUrl
        {
            get{
                // A trailing slash is appended so callers can add a page name directly, as
                // GetPageBrowserDialog does with pagebrowser.aspx.
                return DataFactory.Instance.IConfig.EditUrl()+"/";
            }
        }
        public static string EPiServerImagePath
        {
            get
            {
                return "App_Themes/Default/Images/Editor/";
            }
        }
        public static string GetPageUrl(int pageId, string lang)
        {
            return DataFactory.Instance.IPage.GetPageUrl(pageId, lang);
        }
        public static string GetPageUrl( string pageId, string lang )
        {
            return DataFactory.Instance.IPage.GetPageUrl(pageId, lang);
        }
        public static string EpiScriptPath{
            get{
                return DataFactory.Instance.IConfig.EPiScriptPath();
            }
        }
        public static bool UnifiedFileExists(string url)
        {
            return DataFactory.Instance.IPage.UnifiedFileExists(url);
        }

        public static string GetFileManagerBrowserUrl(string pageID, string folderID, string parentID)
        {
            return DataFactory.Instance.IPage.GetFileManagerBrowserUrl(pageID, folderID, parentID);
        }

        public static string GetPageBrowserDialog(string pageID)
        {
            // Produces a JavaScript call expression, not a URL. The page must contain elements
            // with ids targetLocalPageInputValue and targetLocalPageInputInfo, plus a function
            // named targetEPiServerPageChanged. The language is JavaScript-string-encoded because
            // it can come from a cookie.
            return "EPi.CreatePageBrowserDialog('" +
                EditUrl +
                "pagebrowser.aspx',document.getElementById('targetLocalPageInputValue').value,false,false, 'targetLocalPageInputInfo', 'targetLocalPageInputValue','" +
                HttpUtility.JavaScriptStringEncode(CurrentUserLanguage) +
                "', targetEPiServerPageChanged)";
        }

        public static bool GlobalizationEnabled
        {
            get
            {
                return DataFactory.Instance.IConfig.GlobalizationEnabled();
            }
        }
        public static List<CultureInfo> Languages
        {
            get
            {
                List<CultureInfo> tmp = new List<CultureInfo>();
                // Entries that are not CultureInfo become null entries in the list rather than
                // being skipped. A fresh list is built on every read.
                foreach (object o in DataFactory.Instance.IConfig.GetLanguages())
                {
                    tmp.Add(o as CultureInfo);
                }
                return tmp;
            }
        }
        public static void SetLanguage()
        {
            // Pushes the resolved user language into the configuration, including the "en"
            // fallback.
            DataFactory.Instance.IConfig.SetLanuage(CurrentUserLanguage);
        }
        

    }
}
