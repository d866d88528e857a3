/*
 * Drives a link editor dialog page that runs in one of two modes per request: when an ActionMode
 * parameter is present it clears the page and answers the named action, otherwise it reads the
 * existing image and url parameters to preselect the dialog's radios, tab and input values.
 * Plugins are found by loading each dll in the site's bin folder and creating every concrete type
 * that implements IBeldaviaLinkEditorPlugin; these are then filtered lazily into information and
 * target lists, and target ones by area. Most properties read the request once and cache the
 * result in a field for the rest of the page's life. Page_Load sets the render state, so
 * properties such as ActiveTargetRadio, Image and MailTo hold their values only after it has run.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Collections.Generic;
using DradeRa.Tools;
using ImageVaultLinkEditorPlugin;
using ImageStoreNET.Classes.Data;
using log4net;

namespace ImageVaultLinkEditorPlugin
{
	/// <summary>
	/// Link editor dialog page.
	/// </summary>
	public class DradeRa : Page
	{ 
		/// <summary>
		/// Each plugin list is built on first read and kept for this page instance; null means not
		/// built yet.
		/// </summary>
		private IBeldaviaLinkEditorPluginList _allPlugins = null;
		private IBeldaviaLinkEditorPluginList _informationPlugins = null;
		protected IBeldaviaLinkEditorPlugin ActiveInformationPlugin = null;
		private IBeldaviaLinkEditorPluginList _targetPlugins = null;
		protected IBeldaviaLinkEditorPlugin ActiveTargetPlugin = null;
		private IBeldaviaLinkEditorPluginList _webbPageTargetPlugins = null;
		private IBeldaviaLinkEditorPluginList _fileTargetPlugins = null;
		private IBeldaviaLinkEditorPluginList _mailToTargetPlugins = null;
		private List<CultureInfo> _languages = null;
		/// <summary>
		/// Nullable so that "not read yet" can be told apart from false.
		/// </summary>
		private bool? _actionMode = null;
		private string _action = null;
		private string _callbackFunction = null;
		private string _epslanguage = null;
		/// <summary>
		/// Stays at its default of zero unless Page_Load matches the url to a target area.
		/// </summary>
		private BeldaviaLinkEditorPluginTargetArea _activeTargetArea = 0;
		private string _activeLinkRadio = null;
		private string _targetFrame = null;
		private string _externalURL = null;
		private string _localFileURL = null;
		private string _virtualIconPath = null;
		private string[] _linkIcons = null;
		private string _altTextInputHeading = null;
		private bool? _hideDeleteButton = null;
		/// <summary>
		/// Static, so it is computed once and shared by all requests in the application domain.
		/// </summary>
		private static string _linkToolVersion = null;

		#region Logging
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(DradeRa));
		#endregion

		#region Properties
		protected IBeldaviaLinkEditorPluginList AllPlugins {
			get {
				if( _allPlugins == null ) {
					_allPlugins = new IBeldaviaLinkEditorPluginList();
					// The bin folder under LEConfig.RootDir is mapped to a physical path; if it
					// does not exist the plugin list stays empty.
					DirectoryInfo pluginDirectory = new DirectoryInfo( Server.MapPath( LEConfig.RootDir + @"bin" ) );
					
					if( pluginDirectory.Exists ) {
						FileInfo[] dllList = pluginDirectory.GetFiles( "*.dll" );

						foreach( FileInfo file in dllList ) {
							try {
								// An exception for one file, whether from loading, GetTypes or
								// creating an instance, is logged at Info level and skips the rest
								// of that file's types, while plugins already added are kept.
								Assembly pluginAssembly = Assembly.LoadFrom( file.FullName );
								foreach( Type pluginType in pluginAssembly.GetTypes() ) {
									// Make sure the type is concrete
									if( pluginType.IsAbstract ) {
										continue;
									
									}
									// Check to see if the current type implements the IBeldaviaLinkEditorPlugin interface
									if( !typeof(IBeldaviaLinkEditorPlugin).IsAssignableFrom( pluginType ) ) {
										continue;
									}
									// CreateInstance by full name needs a public parameterless
									// constructor; a type without one throws and lands in the
									// catch below.
									IBeldaviaLinkEditorPlugin newPlugin = ( pluginAssembly.CreateInstance( pluginType.FullName ) as IBeldaviaLinkEditorPlugin );
									if( newPlugin != null ) {
										_allPlugins.Add( newPlugin );
									}
								}// Next plugin-type
							} catch( Exception ex ) {
								Log.Info("Cannot load assembly named " + file.FullName, ex);
							}
						}// Next dll assembly
					}
				}
				return _allPlugins;
			}
		}

		protected IBeldaviaLinkEditorPluginList InformationPlugins {
			get {
				if( _informationPlugins == null ) {
					_informationPlugins = new IBeldaviaLinkEditorPluginList();
					// Keeps the order of AllPlugins, which is file order and then type order;
					// Page_Load picks the first plugin that validates, so this order decides ties.
					for( int i = 0; i < AllPlugins.Count; i++ ) {
						if( AllPlugins[i].PluginType == BeldaviaLinkEditorPluginType.Information ) {
							_informationPlugins.Add( AllPlugins[i] );
						}
					}
				}
				return _informationPlugins;
			}
		}
		
		protected IBeldaviaLinkEditorPluginList TargetPlugins {
			get {
				if( _targetPlugins == null ) {
					_targetPlugins = new IBeldaviaLinkEditorPluginList();
					for( int i = 0; i < AllPlugins.Count; i++ ) {
						if( AllPlugins[i].PluginType == BeldaviaLinkEditorPluginType.Target ) {
							_targetPlugins.Add( AllPlugins[i] );
						}
					}
				}
				return _targetPlugins;
			}
		}
		
		protected IBeldaviaLinkEditorPluginList WebbPageTargetPlugins {
			get {
				if( _webbPageTargetPlugins == null ) {
					_webbPageTargetPlugins = new IBeldaviaLinkEditorPluginList();
					// Narrows TargetPlugins by area; a plugin lands in at most one of the three
					// area lists because each compares against a single TargetArea value.
					for( int i = 0; i < TargetPlugins.Count; i++ ) {
						if( TargetPlugins[i].TargetArea == BeldaviaLinkEditorPluginTargetArea.WebbPage ) {
							_webbPageTargetPlugins.Add( TargetPlugins[i] );
						}
					}
				}
				return _webbPageTargetPlugins;
			}
		}

		protected IBeldaviaLinkEditorPluginList FileTargetPlugins {
			get {
				if( _fileTargetPlugins == null ) {
					_fileTargetPlugins = new IBeldaviaLinkEditorPluginList();
					for( int i = 0; i < TargetPlugins.Count; i++ ) {
						if( TargetPlugins[i].TargetArea == BeldaviaLinkEditorPluginTargetArea.File ) {
							_fileTargetPlugins.Add( TargetPlugins[i] );
						}
					}
				}
				return _fileTargetPlugins;
			}
		}
		
		protected IBeldaviaLinkEditorPluginList MailToTargetPlugins {
			get {
				if( _mailToTargetPlugins == null ) {
					_mailToTargetPlugins = new IBeldaviaLinkEditorPluginList();
					for( int i = 0; i < TargetPlugins.Count; i++ ) {
						if( TargetPlugins[i].TargetArea == BeldaviaLinkEditorPluginTargetArea.MailTo ) {
							_mailToTargetPlugins.Add( TargetPlugins[i] );
						}
					}
				}
				return _mailToTargetPlugins;
			}
		}
		protected List<CultureInfo> Languages {
			get {
				if( _languages == null ) {
					_languages = new List<CultureInfo>();
					// With globalization disabled the result is an empty list, not null.
					if( LEConfig.GlobalizationEnabled ) {
						_languages.AddRange(LEConfig.Languages);
					}
	  			}
				return _languages;
			}
		}

        /// <summary>
        /// Gets a value indicating whether this page is hosted by the EPiServer CMS or product.
        /// </summary>
        protected bool IsEPiCMS
        {
            get
            {
                return true;
            }
        }
		protected static string LinkToolVersion {
			get {
				if( _linkToolVersion == null ) {
					Type type = typeof( DradeRa );
					_linkToolVersion = type.Assembly.GetName().Version.ToString(2);
				}
				return _linkToolVersion;
			}
		}
		protected string PageFolderID {
			get {
				if( Request["PageFolderID"] == null ) {
					return "0";
				}
				// Non-numeric, zero and negative values all become "0"; e.g. "12" gives "12",
				// "abc" gives "0", "-5" gives "0".
				int id = StringTool.ToInt(Request["PageFolderID"]);
				if( id > 0 ) {
					return "" + id;
				}
				return "0";
			}
		}

		protected string PageID {
			get {
				if( Request["PageID"] == null ) {
					return "0";
				}
				// Unlike PageFolderID and ParentID, the value is not parsed, so any non-null
				// string is returned as given.
				string id = Request["PageID"];
				if( id != "0" ) {
					return id;
				}
				return "0";
			}
		}
		protected string ParentID {
			get {
				if( Request["parentID"] == null ) {
					return "0";
				}
				int id = StringTool.ToInt(Request["parentID"]);
				if( id > 0 ) {
					return "" + id;
				}
				return "0";
			}
		}
		private bool ActionMode {
			get {
				if( !_actionMode.HasValue ) {
					// Only the presence of the parameter counts, so even an empty ActionMode value
					// turns action mode on.
					_actionMode = ( Request["ActionMode"] != null );
				}
				return _actionMode.Value;
			}
		}
		private string Action {
			get {
				// Outside action mode this stays null; inside it a missing Action becomes "", and
				// the value is lower-cased so the switch in Page_Load matches lower-case names.
				if( _action == null && ActionMode ) {
					_action = Request["Action"];
					_action = _action == null ? "" : _action.ToLower();
				}
				return _action;
			}
		}
		private string CallbackFunction {
			get {
				return _callbackFunction ?? ( _callbackFunction = Request["CallbackFunction"] );
			}
		}
		private string LinkLanguage {
			get {
				return _epslanguage ?? ( _epslanguage = Request["epslanguage"] );
			}
		}
		protected int ActiveTargetTab {
			get {
				// Converts the area to a tab index by subtracting one, so an area left at zero
				// gives -1.
				return ( (int)_activeTargetArea ) - 1;
			}
		}

		protected string ActiveTargetRadio { get; private set; }

		protected string ActiveLinkRadio {
			get {
				if( _activeLinkRadio == null ) {
					// Default radio when Page_Load did not choose an image source.
					return "linkRadioText";
				}
				return _activeLinkRadio;
			}
		}
		protected string Image { get; private set; }
		protected string TargetFrame {
			get {
				// A missing target parameter becomes "" and that empty value is cached.
				return _targetFrame ?? ( _targetFrame = Request["target"] ?? "" );
			}
		}

		protected string CssClass {
			get {
				return Request["cssClass"];
			}
		}
		protected string ExternalURL {
			get {
				if( _externalURL == null ) {
					// Prefix shown in the input when no external URL was recognised.
					return "http://";
				}
				return _externalURL;
			}
		}
		protected string LocalPageDisplayValue { get; private set; }
		protected string LocalPageLinkURL { get; private set; }
		protected string LocalPageID { get; private set; }
		protected string Bookmark { get; private set; }
		protected string LocalFileURL {
			get {
				if( _localFileURL == null ) {
					return "file:///";
				}
				return _localFileURL;
			}
		}
		protected string LocalUnifiedFile { get; private set; }
		protected string MailTo { get; private set; }
		protected string VirtualIconPath {
			get {
				if( _virtualIconPath == null ) {
					// The setting is trimmed and given a trailing slash, e.g. " /icons" becomes
					// "/icons/"; a missing setting leaves null, which is looked up again on every
					// read.
					_virtualIconPath = ConfigurationManager.AppSettings["DradeRaLinkIconPath"];
					if( _virtualIconPath != null ) {
						_virtualIconPath = _virtualIconPath.Trim();
						if( !_virtualIconPath.EndsWith( "/" ) ) {
							_virtualIconPath = _virtualIconPath + "/";
						}
					}
				}
				return _virtualIconPath;
			}
		}
		protected string[] LinkIcons {
			get {
				// Holds bare file names, not paths; it stays null, and is retried on the next
				// read, when the path is unset, the folder is missing or empty, or an error is
				// logged.
				if( _linkIcons == null ) {
					try {
						if( VirtualIconPath != null ) {
							DirectoryInfo virtualIconDir = new DirectoryInfo( Server.MapPath( VirtualIconPath ) );
							if( virtualIconDir.Exists ) {
								FileInfo[] files = virtualIconDir.GetFiles();
								if( files.Length > 0 ) {
									_linkIcons = new string[files.Length];
									for( int i = 0; i < files.Length; i++ ) {
										_linkIcons[i] = files[i].Name;
									}
								}
							}
						}
					} catch( Exception ex ) {
						Log.Error("Error getting LinkIcons",ex);
					}
				}
				return _linkIcons;
			}
		}
		protected string AltTextInputHeading {
			get {
				if( _altTextInputHeading == null ) {
					if( Request["AltTextInputHeading"] != null && Request["AltTextInputHeading"].Length > 0 ) {
						_altTextInputHeading = Request["AltTextInputHeading"];
					} else {
						// A non-empty request value wins; otherwise the translated dialog text is
						// used, with "Alt-text" as fallback.
						_altTextInputHeading = EPiTranslate( "TextClickableImageAltText", "Alt-text" );
					}
				}
				return _altTextInputHeading;
			}
		}
		protected bool HideDeleteButton {
			get {
				if( !_hideDeleteButton.HasValue ) {
					// Trimmed and lower-cased, so " TRUE " hides the button and any other value or
					// no value shows it.
					_hideDeleteButton = ( Request["HideDeleteButton"] != null && Request["HideDeleteButton"].Trim().ToLower().Equals( "true" ) );
				}
				return _hideDeleteButton.Value;
			}
		}
		#endregion

		/// <summary>
		/// Answers the "pageurl" action by writing a script that passes the URL of the given page
		/// to a function on the parent window.
		/// </summary>
		private void GetPageLinkURL() {
			string pageID = Request["pageid"];
			if( pageID == null || pageID == "0" ) {
				return;
			}
			// A given callback name must look like a dotted JavaScript identifier such as
			// "editor.setUrl", otherwise nothing is written; this matters because the name is
			// placed inside eval below.
			if( CallbackFunction != null && !Regex.IsMatch( CallbackFunction, @"^[A-Za-z_$][A-Za-z0-9_$.]*$" ) ) {
				return;
			}
			// The page URL is JavaScript-string-encoded before it is put between the quotes.
			this.Controls.Add( new LiteralControl( @"
<script language=JavaScript>
	var callback = eval( 'parent." + CallbackFunction + @"' );
	if( callback ){
		callback( '" + HttpUtility.JavaScriptStringEncode( LEConfig.GetPageUrl( pageID, LinkLanguage ) ) + @"' );
	}
</script>
" ) );
		}
		protected string EPiTranslate( string that, string fallBack ) {
			// The key is prefixed, e.g. "TextClickableImageAltText" is looked up as
			// "/BeldaviaLinkEditor/Dialog/TextClickableImageAltText".
			return DataFactory.Instance.IConfig.Translate( "/BeldaviaLinkEditor/Dialog/" + that, fallBack );
		}
		protected void Page_Load(object sender, System.EventArgs e) {
			// An explicit lang parameter overrides the UI culture; an unknown culture name makes
			// the CultureInfo constructor throw.
			if( Request["lang"] != null ) {
				Thread.CurrentThread.CurrentUICulture = new CultureInfo( Request["lang"] );
			} else {
				LEConfig.SetLanguage();
			}
			if( ActionMode ) {
				// Clearing the controls leaves only what the action adds, such as the callback
				// script, in the response.
				Controls.Clear();
				switch( Action ) {
						// Fetch the page URL info for a page ID - typed by user
					case "pageurl":
						GetPageLinkURL();
						break;
				}
				return;
			}
			// We're in render mode
			string image = ( Request["image"] ?? string.Empty ).Trim();
			if( !string.IsNullOrEmpty( image ) ) {
				// The first information plugin that accepts the image becomes active; if none
				// does, the raw image value and the image radio are used.
				for( int i = 0; i < InformationPlugins.Count; i++ ) {
					if( !InformationPlugins[i].ValidateURL( image ) ) {
						continue;
					}
					ActiveInformationPlugin = InformationPlugins[i];
					_activeLinkRadio = "linkRadio" + InformationPlugins[i].UniquePluginName;
					break;
				}
				if( ActiveInformationPlugin == null ) {
					Image = image;
					_activeLinkRadio = "linkRadioImage";
				}
			}

			// Find out the existing target URL
			string url = (  Request["url"] ?? string.Empty ).Trim();
			// The url is decoded before any plugin or prefix check sees it.
			url = Server.UrlDecode( url );
			if( !string.IsNullOrEmpty( url ) ) {
				// Target plugins are asked first; the built-in checks below run only when none of
				// them accepts the url.
				for( int i = 0; i < TargetPlugins.Count; i++ ) {
					if( !TargetPlugins[i].ValidateURL( url ) ) {
						continue;
					}
					ActiveTargetPlugin = TargetPlugins[i];
					ActiveTargetRadio = "targetRadio" + TargetPlugins[i].UniquePluginName;
					_activeTargetArea = TargetPlugins[i].TargetArea;
					break;
				}
				if( ActiveTargetPlugin == null ) {
					/* Not a target plugin */
					if( url.ToLower().IndexOf( "file://" ) == 0 ) {
						_localFileURL = url;
						_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.File;
						ActiveTargetRadio = "targetRadioFile";
					} else if( url.ToLower().IndexOf( "://" ) > -1 ) {
						_externalURL = url;
						_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.WebbPage;
						ActiveTargetRadio = "targetRadioExternalPage";
					} else if( url.IndexOf( "mailto:" ) == 0 ) {
						MailTo = url.Substring( "mailto:".Length );
						_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.MailTo;
						ActiveTargetRadio = "targetRadioEmail";
					} else if( url.IndexOf( "#" ) == 0 ) {
						Bookmark = url.Substring( 1 );
						_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.WebbPage;
						ActiveTargetRadio = "targetRadioAnchor";
					} else {
						// Any other url is tried as a local page and then as an uploaded file; if
						// neither matches, no target radio is set and the area keeps its default.
						string pageName = DataFactory.Instance.IPage.GetPageNameFromUrl( url );
						if( pageName != null ) {
							int pageId = DataFactory.Instance.IPage.GetPageIdFromUrl( url );
		                    
							LocalPageDisplayValue = pageName + " [" + pageId + "]";
							LocalPageLinkURL = url;
							LocalPageID = "" + pageId;
							_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.WebbPage;
							ActiveTargetRadio = "targetRadioLocalPage";
						} else {
							if( LEConfig.UnifiedFileExists( url ) ) {
								LocalUnifiedFile = url;
								_activeTargetArea = BeldaviaLinkEditorPluginTargetArea.File;
								ActiveTargetRadio = "targetRadioUploadFile";
							}
						}
					}
				}
			}
		}
	}
}
