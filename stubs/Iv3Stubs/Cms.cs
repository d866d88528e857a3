// Stand-in for the IV3 CMS integration (ImageVault.EPiServer6) and the CMS framework config hook: plain config, page and
// security services over appSettings (CmsRootDir, CmsEditUrl, CmsScriptPath, CmsLanguages, CmsPages, "/..." translations);
// a missing setting reads as empty.
using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Hosting;
using ImageStoreNET.Classes.Data;

namespace EPiServer.Framework.Configuration
{
	public static class EPiServerFrameworkSection
	{
		/// <summary>When set, the CMS settings are read from this configuration instead of the running application's.</summary>
		public static System.Configuration.Configuration ConfigurationInstance { get; set; }
	}
}

namespace ImageVault.EPiServer6
{
	public class ImageVaultConfigurationHandler
	{
		public ImageVaultConfigurationHandler(ImageVaultConfigurationSection section)
		{
			Section = section;
		}
		public ImageVaultConfigurationSection Section { get; }
	}

	internal static class CmsSettings
	{
		public static string Get(string key, string fallback)
		{
			var config = EPiServer.Framework.Configuration.EPiServerFrameworkSection.ConfigurationInstance;
			var setting = config == null ? null : config.AppSettings.Settings[key];
			string value = config == null ? ConfigurationManager.AppSettings[key] : setting == null ? null : setting.Value;
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		public static string[] Languages
		{
			get { return Get("CmsLanguages", "").Split(',').Select(l => l.Trim()).Where(l => l != "").ToArray(); }
		}

		/// <summary>CmsPages: "id|name|url;..."</summary>
		public static string[][] Pages
		{
			get { return Get("CmsPages", "").Split(';').Select(p => p.Split('|')).Where(p => p.Length == 3).ToArray(); }
		}

		public static string UserLanguage(string wanted)
		{
			return Languages.FirstOrDefault(l => string.Equals(l, wanted, StringComparison.OrdinalIgnoreCase)) ?? Languages.FirstOrDefault() ?? "";
		}
	}

	public class ConfigImpl : IConfig
	{
		public string Translate(string key, string fallback)
		{
			return key != null && key.StartsWith("/") ? CmsSettings.Get(key, fallback) : fallback;
		}
		public string RootDir() { return CmsSettings.Get("CmsRootDir", ""); }
		public string EditUrl() { return CmsSettings.Get("CmsEditUrl", ""); }
		public string EPiScriptPath() { return CmsSettings.Get("CmsScriptPath", ""); }
		public bool GlobalizationEnabled() { return CmsSettings.Languages.Length > 1; }
		public IEnumerable GetLanguages() { return CmsSettings.Languages.Select(l => new CultureInfo(l)).ToList(); }

		/// <summary>Makes the language the thread's UI language; one the CMS lacks becomes the CMS's first language.</summary>
		public void SetLanuage(string language)
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(CmsSettings.UserLanguage(language));
		}
	}

	public class CmsSecurity : ISecurity
	{
		public string GetCurrentUserLanguage()
		{
			return CmsSettings.UserLanguage(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
		}
	}

	public class CmsPages : IPage
	{
		private static string PathOf(string url)
		{
			int end = url.IndexOfAny(new[] { '?', '#' });
			return (end < 0 ? url : url.Substring(0, end)).TrimEnd('/').ToLowerInvariant();
		}

		private static string[] Find(string url)
		{
			return url == null ? null : CmsSettings.Pages.FirstOrDefault(p => PathOf(p[2]) == PathOf(url));
		}

		public string GetPageUrl(int pageId, string language)
		{
			var page = CmsSettings.Pages.FirstOrDefault(p => p[0] == pageId.ToString());
			if (page == null)
				return null;
			return string.IsNullOrEmpty(language) || CmsSettings.Languages.Length < 2 ? page[2] : page[2] + "?epslanguage=" + Uri.EscapeDataString(language);
		}

		public string GetPageUrl(string pageId, string language)
		{
			int id;
			return int.TryParse(pageId, out id) ? GetPageUrl(id, language) : null;
		}

		public string GetPageNameFromUrl(string url)
		{
			var page = Find(url);
			return page == null ? null : page[1];
		}

		public int GetPageIdFromUrl(string url)
		{
			var page = Find(url);
			return page == null ? 0 : int.Parse(page[0]);
		}

		/// <summary>True for a site-relative URL ("/...") naming a file of the site.</summary>
		public bool UnifiedFileExists(string url)
		{
			if (url == null || !url.StartsWith("/"))
				return false;
			return File.Exists(HostingEnvironment.MapPath(url.Split('?', '#')[0]));
		}

		public string GetFileManagerBrowserUrl(string pageId, string folderId, string parentId)
		{
			return new ConfigImpl().EditUrl().TrimEnd('/') + "/FileManagerBrowser.aspx?id=" + Uri.EscapeDataString(pageId ?? "")
				+ "&folderid=" + Uri.EscapeDataString(folderId ?? "") + "&parentid=" + Uri.EscapeDataString(parentId ?? "");
		}
	}
}
