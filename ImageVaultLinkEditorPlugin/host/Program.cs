// Example host for the link editor page: lays out a site folder from stubs/sample/site and renders DradeRa.aspx in-process
// (System.Web.Hosting; Debian's xsp4 does not start under its Mono), doing the CMS host's part in the web AppDomain.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using ImageStoreNET.Classes.Data;
using ImageVault.EPiServer6;

namespace LinkEditorHost
{
	public class SiteHost : MarshalByRefObject
	{
		private static readonly string[] BinFiles = { "ImageVaultLinkEditorPlugin.dll", "Iv3Stubs.dll", "log4net.dll", "LinkEditorHost.exe" };

		/// <summary>Lays out the site in siteDir (default: work/linkeditor-site in the clone) and starts an ASP.NET application over it.</summary>
		public static SiteHost Start(string siteDir = null)
		{
			string from = AppDomain.CurrentDomain.BaseDirectory, sample = FindSampleSite(from);
			siteDir = siteDir ?? Path.Combine(sample, "..", "..", "..", "work", "linkeditor-site");
			Directory.CreateDirectory(Path.Combine(siteDir, "bin"));
			File.Copy(Path.Combine(from, "DradeRa.aspx"), Path.Combine(siteDir, "DradeRa.aspx"), true);
			foreach (string file in BinFiles)
				File.Copy(Path.Combine(from, file), Path.Combine(siteDir, "bin", file), true);
			Directory.CreateDirectory(Path.Combine(siteDir, "linkicons"));
			foreach (string icon in Directory.GetFiles(Path.Combine(sample, "linkicons")))
				File.Copy(icon, Path.Combine(siteDir, "linkicons", Path.GetFileName(icon)), true);
			// The archive paths are relative to the sample's folder: make them absolute for the laid-out site
			XDocument config = XDocument.Load(Path.Combine(sample, "web.config"));
			foreach (XAttribute path in config.Descendants("imageVault").Attributes().Where(a => a.Name == "ImageVaultConnStr" || a.Name == "ImageFolder"))
				path.Value = Path.GetFullPath(Path.Combine(sample, path.Value));
			config.Save(Path.Combine(siteDir, "web.config"));
			return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Path.GetFullPath(siteDir));
		}

		private static string FindSampleSite(string dir)
		{
			for (; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)))
				if (Directory.Exists(Path.Combine(dir, "stubs", "sample", "site")))
					return Path.Combine(dir, "stubs", "sample", "site");
			throw new DirectoryNotFoundException("stubs/sample/site not found above " + AppDomain.CurrentDomain.BaseDirectory);
		}

		private class Request : SimpleWorkerRequest
		{
			private readonly string _cookie;
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public Request(string page, string query, TextWriter output, string cookie) : base(page, query, output) { _cookie = cookie; }
			public override string GetKnownRequestHeader(int index) { return index == HeaderCookie ? _cookie : base.GetKnownRequestHeader(index); }
			public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }
		}

		/// <summary>Runs in the web AppDomain: the page's HTML for the query string (cookie e.g. "IVLang=sv").</summary>
		public string Render(string query, string cookie = null)
		{
			// The CMS host's part when the site starts: the imageVault section and its config, page and security services
			DataFactory.ConfigReader = new ImageVaultConfigurationHandler(
				(ImageVaultConfigurationSection)ConfigurationManager.GetSection("se.meridium.epiServer.extensions/imageVault"));
			DataFactory.Instance.IConfig = new ConfigImpl();
			DataFactory.Instance.IPage = new CmsPages();
			DataFactory.Instance.ISecurity = new CmsSecurity();
			var output = new StringWriter();
			var request = new Request("DradeRa.aspx", query, output, cookie);
			HttpRuntime.ProcessRequest(request);
			request.Done.WaitOne(TimeSpan.FromMinutes(2));
			return output.ToString();
		}

		public override object InitializeLifetimeService() { return null; }
	}

	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 2)
			{
				Console.Error.WriteLine("usage: LinkEditorHost.exe \"url=/about/&image=...\" [cookie, e.g. IVLang=sv]");
				return 2;
			}
			Console.WriteLine(SiteHost.Start().Render(args[0], args.Length > 1 ? args[1] : null));
			return 0;
		}
	}
}
