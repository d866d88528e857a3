<%@ Page Language="C#" Inherits="ImageVaultLinkEditorPlugin.DradeRa" AutoEventWireup="true" %>
<%@ Import Namespace="ImageVaultLinkEditorPlugin" %>
<script runat="server">
	string Chk(string radio, string active) { return radio == active ? " checked=\"checked\"" : ""; }
	string Enc(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }
	// One radio row per plugin: short description, display value, control button, hidden inputs
	string PluginRows(IBeldaviaLinkEditorPluginList list, string group, string active) {
		var sb = new System.Text.StringBuilder();
		foreach (IBeldaviaLinkEditorPlugin p in list) {
			string r = group + p.UniquePluginName;
			sb.Append("\n<p><label><input type=\"radio\" name=\"" + group + "\" id=\"" + r + "\" value=\"" + r + "\"" + Chk(r, active) + " /> " + p.ShortDescription
				+ "</label> <input type=\"text\" id=\"" + p.DisplayValueID + "\" value=\"" + Enc(p.DisplayValue) + "\" readonly=\"readonly\" /> " + p.ControlButton + "</p>" + p.CustomInvisibleHTML);
		}
		return sb.ToString();
	}
</script>
<!DOCTYPE html>
<html>
<head><title>Link editor</title></head>
<body>
<form id="linkEditorForm" runat="server">
<% foreach (IBeldaviaLinkEditorPlugin p in AllPlugins) { %><%= p.CustomScripts %><% } %>
<script type="text/javascript">
function targetEPiServerPageChanged() { document.getElementById('targetRadioLocalPage').checked = true; }
function targetLocalPageBrowse() { <%= LEConfig.GetPageBrowserDialog(PageID) %>; }
function targetLocalPageIdTyped(id) { document.getElementById('actionFrame').src = '?ActionMode=1&Action=pageurl&CallbackFunction=targetLocalPageUrlFound&pageid=' + encodeURIComponent(id) + '&epslanguage=' + document.getElementById('linkLanguage').value; }
function targetLocalPageUrlFound(url) { document.getElementById('targetLocalPageInputValue').value = url; targetEPiServerPageChanged(); }
function targetUploadFileBrowse() { window.open('<%= HttpUtility.JavaScriptStringEncode(LEConfig.GetFileManagerBrowserUrl(PageID, PageFolderID, ParentID)) %>'); }
function initPlugins() {<% foreach (IBeldaviaLinkEditorPlugin p in AllPlugins) { %><%= p.InitializingScriptCalls %><% } %>}
</script>

<p>Link editor <%= LinkToolVersion %></p>
<h2><%= EPiTranslate("LinkContent", "Link content") %></h2>
<p><label><input type="radio" name="linkRadio" id="linkRadioText" value="linkRadioText"<%= Chk("linkRadioText", ActiveLinkRadio) %> /> <%= EPiTranslate("LinkText", "Text") %></label></p>
<p><label><input type="radio" name="linkRadio" id="linkRadioImage" value="linkRadioImage"<%= Chk("linkRadioImage", ActiveLinkRadio) %> /> <%= EPiTranslate("LinkImage", "Image") %></label>
 <input type="text" id="linkContentImageInput" value="<%= Enc(Image) %>" /></p>
<%= PluginRows(InformationPlugins, "linkRadio", ActiveLinkRadio) %>
<p><%= Enc(AltTextInputHeading) %> <input type="text" id="linkContentImageAltTextInput" /></p>

<h2><%= EPiTranslate("Target", "Target") %></h2>
<input type="hidden" id="activeTargetTab" value="<%= ActiveTargetTab %>" />
<fieldset id="targetTab0"><legend><%= ActiveTargetTab == 0 ? "[active] " : "" %><%= EPiTranslate("TabWebPage", "Web page") %></legend>
<p><label><input type="radio" name="targetRadio" id="targetRadioLocalPage" value="targetRadioLocalPage"<%= Chk("targetRadioLocalPage", ActiveTargetRadio) %> /> <%= EPiTranslate("LocalPage", "Page on this site") %></label>
 <input type="text" id="targetLocalPageInputInfo" value="<%= Enc(LocalPageDisplayValue) %>" readonly="readonly" />
 <input type="text" id="targetLocalPageInputValue" value="<%= Enc(LocalPageLinkURL) %>" />
 id <input type="text" id="targetLocalPageIdInput" value="<%= Enc(LocalPageID) %>" onchange="targetLocalPageIdTyped(this.value)" />
 <input type="button" value="..." onclick="targetLocalPageBrowse()" /></p>
<p><label><input type="radio" name="targetRadio" id="targetRadioExternalPage" value="targetRadioExternalPage"<%= Chk("targetRadioExternalPage", ActiveTargetRadio) %> /> <%= EPiTranslate("ExternalPage", "External address") %></label>
 <input type="text" id="targetExternalPageInput" value="<%= Enc(ExternalURL) %>" /></p>
<p><label><input type="radio" name="targetRadio" id="targetRadioAnchor" value="targetRadioAnchor"<%= Chk("targetRadioAnchor", ActiveTargetRadio) %> /> <%= EPiTranslate("Anchor", "Bookmark") %></label>
 <input type="text" id="targetAnchorInput" value="<%= Enc(Bookmark) %>" /></p>
<%= PluginRows(WebbPageTargetPlugins, "targetRadio", ActiveTargetRadio) %>
</fieldset>
<fieldset id="targetTab1"><legend><%= ActiveTargetTab == 1 ? "[active] " : "" %><%= EPiTranslate("TabFile", "File") %></legend>
<p><label><input type="radio" name="targetRadio" id="targetRadioUploadFile" value="targetRadioUploadFile"<%= Chk("targetRadioUploadFile", ActiveTargetRadio) %> /> <%= EPiTranslate("UploadFile", "File on this site") %></label>
 <input type="text" id="targetUploadFileInput" value="<%= Enc(LocalUnifiedFile) %>" />
 <input type="button" value="..." onclick="targetUploadFileBrowse()" /></p>
<p><label><input type="radio" name="targetRadio" id="targetRadioFile" value="targetRadioFile"<%= Chk("targetRadioFile", ActiveTargetRadio) %> /> <%= EPiTranslate("NetworkFile", "Network file") %></label>
 <input type="text" id="targetFileInput" value="<%= Enc(LocalFileURL) %>" /></p>
<%= PluginRows(FileTargetPlugins, "targetRadio", ActiveTargetRadio) %>
</fieldset>
<fieldset id="targetTab2"><legend><%= ActiveTargetTab == 2 ? "[active] " : "" %><%= EPiTranslate("TabMail", "E-mail") %></legend>
<p><label><input type="radio" name="targetRadio" id="targetRadioEmail" value="targetRadioEmail"<%= Chk("targetRadioEmail", ActiveTargetRadio) %> /> <%= EPiTranslate("Email", "E-mail address") %></label>
 <input type="text" id="targetEmailInput" value="<%= Enc(MailTo) %>" /></p>
<%= PluginRows(MailToTargetPlugins, "targetRadio", ActiveTargetRadio) %>
</fieldset>

<p><%= EPiTranslate("TargetFrame", "Open in") %> <input type="text" id="targetFrameInput" value="<%= Enc(TargetFrame) %>" /></p>
<p><%= EPiTranslate("CssClass", "Css class") %> <input type="text" id="cssClassInput" value="<%= Enc(CssClass) %>" /></p>
<p><%= EPiTranslate("Language", "Language") %> <select id="linkLanguage"><option value=""></option><% foreach (System.Globalization.CultureInfo c in Languages) { %>
 <option value="<%= c.Name %>"<%= c.Name == Request["epslanguage"] ? " selected=\"selected\"" : "" %>><%= c.Name %></option><% } %></select></p>
<% if (LinkIcons != null) { %><p><%= EPiTranslate("LinkIcon", "Icon") %> <% foreach (string icon in LinkIcons) { %>
 <label><input type="radio" name="linkIcon" value="<%= Enc(icon) %>" /><img src="<%= Enc(VirtualIconPath + icon) %>" alt="<%= Enc(icon) %>" /></label><% } %></p><% } %>
<p><input type="button" id="okButton" value="OK" /> <input type="button" id="cancelButton" value="<%= EPiTranslate("Cancel", "Cancel") %>" onclick="window.close()" /><% if (!HideDeleteButton) { %>
 <input type="button" id="deleteButton" value="<%= EPiTranslate("DeleteLink", "Delete link") %>" /><% } %></p>
<iframe id="actionFrame" style="display:none"></iframe>
<script type="text/javascript">initPlugins();</script>
</form>
</body>
</html>
