// Stand-in for the IV3 archive URL parser. Archive image URLs (any scheme, host or prefix before; query and fragment ignored):
//   .../ImageVault/Images/id_<n>[/<file>]    stored image n (Id = n, Filename null)
//   .../ImageVault/Images/filename_<name>    edited image (Id 0, Filename = name, unescaped)
using System;
using System.Text.RegularExpressions;

namespace ImageStoreNET.Classes.Util
{
	public class UrlBuilder
	{
		private static readonly Regex Form = new Regex(@"(?:^|/)ImageVault/Images/(?:id_(\d+)(?=$|[/?#])|filename_([^/?#]+))", RegexOptions.IgnoreCase);

		public int Id { get; private set; }
		public string Filename { get; private set; }

		/// <summary>Null unless the URL is an archive image URL.</summary>
		public static UrlBuilder ParseUrl(string url)
		{
			Match m = url == null ? Match.Empty : Form.Match(url);
			if (!m.Success)
				return null;
			int id;
			if (m.Groups[2].Success)
				return new UrlBuilder { Filename = Uri.UnescapeDataString(m.Groups[2].Value) };
			return int.TryParse(m.Groups[1].Value, out id) && id > 0 ? new UrlBuilder { Id = id } : null;
		}
	}
}
