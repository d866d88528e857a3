// The link dialog page (render mode, action mode, the two plugins, LEConfig) as the example host runs it: a site laid out from stubs/sample/site, rendered in-process.
using System;
using System.IO;
using System.Text.RegularExpressions;
using LinkEditorHost;
using NUnit.Framework;

namespace LinkEditorTest
{
	/// <summary>
	/// One SiteHost is shared by every test in the fixture. Each Page call sends a new request for
	/// DradeRa.aspx to that host and returns the HTML the page writes.
	/// </summary>
	[TestFixture]
	public class LinkEditorTests
	{
		/// <summary>
		/// Both plugin names act as prefixes for the ids the page renders (DisplayValueInput,
		/// HiddenIVURL, ControlButton and so on), so the tests build the expected ids by
		/// concatenation.
		/// </summary>
		private const string Target = "ImageVaultLinkEditorTargetImagePlugin", Information = "ImageVaultLinkEditorInformationImagePlugin";
		private SiteHost _site;

		[OneTimeSetUp]
		public void StartSite()
		{
			// Starting the site creates an ASP.NET application over a folder laid out afresh,
			// which is slow, so it is done once rather than per test.
			_site = SiteHost.Start(Path.Combine(TestContext.CurrentContext.TestDirectory, "site"));
		}

		/// <summary>
		/// The cookie is sent as the request's Cookie header, for example "IVLang=sv". Null sends
		/// no cookie.
		/// </summary>
		private string Page(string query, string cookie = null) { return _site.Render(query, cookie); }
		/// <summary>
		/// Values are percent-escaped so characters such as '#', '?', '&amp;' and '=' in a URL stay
		/// inside one query parameter. For example, "#top" is sent as "%23top".
		/// </summary>
		private static string Esc(string s) { return Uri.EscapeDataString(s); }
		/// <summary>
		/// The assertions match this exact attribute order (id, value, checked), so a change in the
		/// order the page writes them breaks every radio check.
		/// </summary>
		private static string Checked(string radio) { return "id=\"" + radio + "\" value=\"" + radio + "\" checked=\"checked\""; }
		private static string Input(string id, string value) { return "id=\"" + id + "\" value=\"" + value + "\""; }

		[TestCase("/ImageVault/Images/id_1/beach_1.jpg", "targetRadio" + Target, 1, Target + "DisplayValueInput", "Summer/Sunset [1]")]
		[TestCase("http://example.com/a?b=1", "targetRadioExternalPage", 0, "targetExternalPageInput", "http://example.com/a?b=1")]
		[TestCase("mailto:info@example.com", "targetRadioEmail", 2, "targetEmailInput", "info@example.com")]
		[TestCase("#top", "targetRadioAnchor", 0, "targetAnchorInput", "top")]
		[TestCase("/about/", "targetRadioLocalPage", 0, "targetLocalPageInputInfo", "About us [2]")]
		[TestCase("file:///srv/doc.pdf", "targetRadioFile", 1, "targetFileInput", "file:///srv/doc.pdf")]
		[TestCase("/linkicons/pdf.gif", "targetRadioUploadFile", 1, "targetUploadFileInput", "/linkicons/pdf.gif")]
		public void RenderModeClassifiesTheTarget(string url, string radio, int tab, string input, string value)
		{
			// In render mode, a url parameter preselects the target side of the dialog.
			string html = Page("url=" + Esc(url));
			StringAssert.Contains(Checked(radio), html);
			StringAssert.Contains(Input("activeTargetTab", tab.ToString()), html);
			StringAssert.Contains(Input(input, value), html);
			// There must be exactly two checked radios: the one for the classified target and the
			// default link-content (text) radio. A third would mean a second target type also
			// claimed the URL.
			Assert.AreEqual(2, Regex.Matches(html, "checked=\"checked\"").Count, "the target's radio and the text radio");
		}

		/// <summary>
		/// An archive image path (one with an id_ segment) is claimed by the Information plugin.
		/// Any other path falls back to the plain Image radio.
		/// </summary>
		[TestCase("/ImageVault/Images/id_2/snow_2.jpg", "linkRadio" + Information, Information + "DisplayValueInput", "Winter/Snow [2]")]
		[TestCase("/images/logo.gif", "linkRadioImage", "linkContentImageInput", "/images/logo.gif")]
		public void RenderModeClassifiesTheImage(string image, string radio, string input, string value)
		{
			string html = Page("image=" + Esc(image));
			StringAssert.Contains(Checked(radio), html);
			StringAssert.Contains(Input(input, value), html);
		}

		[Test]
		public void RenderModeShowsLanguagesIconsAltTextAndDeleteButton()
		{
			// With no flags, the page lists the site languages, the icons from linkicons, the
			// default alt-text heading and the delete button.
			string html = Page("url=" + Esc("/about/"));
			StringAssert.Contains("<option value=\"sv\">sv</option>", html);
			StringAssert.Contains("<img src=\"/linkicons/pdf.gif\"", html);
			StringAssert.Contains("Alternative text <input type=\"text\" id=\"linkContentImageAltTextInput\"", html);
			StringAssert.Contains("id=\"deleteButton\"", html);
			// HideDeleteButton removes the button, and AltTextInputHeading replaces the label text
			// before the alt-text input.
			html = Page("HideDeleteButton=true&AltTextInputHeading=Tooltip");
			StringAssert.DoesNotContain("id=\"deleteButton\"", html);
			StringAssert.Contains("Tooltip <input", html);
		}

		[Test]
		public void ActionModeGivesOnlyThePageUrlScript()
		{
			// ActionMode=1 with Action=pageurl replaces the dialog with a single script block.
			// That script looks up parent.<CallbackFunction> and passes it the URL of page 2.
			string html = Page("ActionMode=1&Action=pageurl&pageid=2&CallbackFunction=f").Trim();
			StringAssert.StartsWith("<script", html);
			StringAssert.EndsWith("</script>", html);
			StringAssert.Contains("eval( 'parent.f' )", html);
			StringAssert.Contains("callback( '/about/' )", html);
			// A dotted callback name such as "a.b" is accepted, and epslanguage is appended to the
			// page URL as a query parameter.
			StringAssert.Contains("callback( '/about/?epslanguage=sv' )", Page("ActionMode=1&Action=pageurl&pageid=2&epslanguage=sv&CallbackFunction=a.b"));
			// A callback value that is not a plain (dotted) name, such as "alert(1)//", produces
			// no output at all.
			Assert.AreEqual("", Page("ActionMode=1&Action=pageurl&pageid=2&CallbackFunction=" + Esc("alert(1)//")).Trim());
		}

		[Test]
		public void PluginsTakeArchiveUrlsAndShowTheirImage()
		{
			// The url has no id_ segment and is shown as "[Edited image]", with the raw path kept
			// in the hidden field. The image URL comes from another host but still has id_3, so it
			// resolves to image 3.
			string html = Page("url=" + Esc("/ImageVault/Images/filename_crop1.jpg") + "&image=" + Esc("http://cdn.example.com/ImageVault/Images/id_3/sand_3.jpg"));
			StringAssert.Contains(Input(Target + "DisplayValueInput", "[Edited image]"), html);
			StringAssert.Contains("id='" + Target + "HiddenIVURL' value=\"/ImageVault/Images/filename_crop1.jpg\"", html);
			StringAssert.Contains(Input(Information + "DisplayValueInput", "Beach/ [3]"), html); // image 3 has no title
			StringAssert.Contains("id='" + Information + "HiddenImageVaultImageIDInputID' value='3'", html);
			StringAssert.Contains("onclick=\"" + Target + "OpenImageVault()\" id=\"" + Target + "ControlButton\"", html);
			StringAssert.Contains("function " + Target + "OpenImageVault(){", html);
			StringAssert.Contains(Target + "InitControls();", html);
			// The label text comes from the site's translation of the plugin's short description,
			// not from the plugin itself.
			StringAssert.Contains("ImageVault image as link content</label>", html); // ShortDescription translated by the site
			// Not archive image URLs: neither plugin takes them
			html = Page("url=" + Esc("/ImageVault/Images/id_x.jpg") + "&image=" + Esc("/ImageVault/Other/id_1"));
			StringAssert.DoesNotContain(Checked("targetRadio" + Target), html);
			StringAssert.Contains(Checked("linkRadioImage"), html);
		}

		[Test]
		public void LEConfigLanguageAndFileManagerUrl()
		{
			// The local-page picker call embeds the dialog language at {0}.
			const string dialog = "'targetLocalPageInputInfo', 'targetLocalPageInputValue','{0}', targetEPiServerPageChanged)";
			StringAssert.Contains(string.Format(dialog, "en"), Page(""));
			// The IVLang cookie sets the language. The call that follows, without a cookie, must
			// return to "en", which shows the value does not persist between requests.
			StringAssert.Contains(string.Format(dialog, "sv"), Page("", "IVLang=sv"));
			StringAssert.Contains(string.Format(dialog, "en"), Page(""));
			StringAssert.Contains(string.Format(dialog, "sv\\u0027x"), Page("", "IVLang=sv'x"));
			// A non-numeric PageFolderID such as "x7" becomes folderid=0, while PageID and
			// parentID pass through as given.
			StringAssert.Contains("/cms/edit/FileManagerBrowser.aspx?id=5&folderid=0&parentid=3", Page("PageID=5&PageFolderID=x7&parentID=3"));
		}
	}
}
