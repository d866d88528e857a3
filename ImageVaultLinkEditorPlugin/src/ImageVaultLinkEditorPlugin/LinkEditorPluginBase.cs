/*
 * Shared base for the ImageVault link editor plugins: it turns a parsed ImageVault URL into the
 * hidden inputs, button markup and client script that a link editor page embeds. ValidateURL
 * stores the parsed UrlBuilder and the raw link, which CustomInvisibleHTML and the subclasses'
 * DisplayValue then read. The page needs CustomInvisibleHTML, ControlButton and CustomScripts, and
 * then InitializingScriptCalls, because the scripts look up elements by the IDs those members
 * produce. Each generated ID and function name is prefixed with UniquePluginName, which keeps two
 * plugins' names apart on one page.
 */
using System;
using System.Text;
using System.Web;

using ImageStoreNET.Classes.Data;
using ImageStoreNET.Classes.Util;

namespace ImageVaultLinkEditorPlugin
{
    public abstract class LinkEditorPluginBase : IBeldaviaLinkEditorPlugin
    {
        /// <summary>
        /// The mode number written into the dialog query string; each subclass chooses it.
        /// </summary>
        protected abstract int DialogApplicationMode
        {get;}
        public abstract BeldaviaLinkEditorPluginType PluginType { get; }
        public abstract BeldaviaLinkEditorPluginTargetArea TargetArea { get; }
        public abstract string UniquePluginName { get; }

        public virtual string ShortDescription
        {
            get
            {
                return EPiTranslate("ShortDescription", "ImageVault file");
            }
        }
        public abstract string DisplayValue { get; }
        /// <summary>
        /// Static, so the root directory is fetched once per application domain and shared by all
        /// instances.
        /// </summary>
        private static string _ePiBasePath;
        protected string EPiBasePath
        {
            get
            {
                // A null root becomes "/". Otherwise a trailing slash is ensured, so "/cms"
                // becomes "/cms/" and script paths can be appended directly.
                if( _ePiBasePath == null )
                {
                    _ePiBasePath = DataFactory.Instance.IConfig.RootDir();
                    if( _ePiBasePath == null )
                    {
                        _ePiBasePath = "/";
                    }else{
                        if( ! _ePiBasePath.EndsWith( "/" ) ){
                            _ePiBasePath += "/";
                        }
                    }
                }
                return _ePiBasePath;
            }
        }
        private string _currentUICultureName;
        public virtual string CurrentUICultureName
        {
            get
            {
                // Cached per instance. An empty result is not kept, so the security service is
                // asked again on the next read.
                if( string.IsNullOrEmpty( _currentUICultureName ) ){
                    _currentUICultureName = DataFactory.Instance.ISecurity.GetCurrentUserLanguage();
                }
                return _currentUICultureName;
            }
        }
        private string _imageIDHiddenInputID;
        protected virtual string ImageIDHiddenInputID
        {
            get
            {
                // For the target plugin this yields
                // ImageVaultLinkEditorTargetImagePluginHiddenImageVaultImageIDInputID, the hidden
                // input that holds the numeric image id.
                if( _imageIDHiddenInputID == null ){
                    _imageIDHiddenInputID = UniquePluginName + "HiddenImageVaultImageIDInputID";
                }
                return _imageIDHiddenInputID;
            }
        }
        public virtual string DisplayValueID{
            get{
                return UniquePluginName + "DisplayValueInput";
            }
        }
        public virtual string ControlButton
        {
            get
            {
                // The button starts with the _disabled image and IsDisabled="true". The generated
                // EnableButton script swaps _disabled for _off in the src and flips the attribute.
                // A click calls the generated OpenImageVault function.
                return "<img src=\"" +
                    LEConfig.RootDir + "app_themes/default/images/Editor/ImageVaultEditorPlugin_disabled.gif\" onclick=\""+
                    this.UniquePluginName+"OpenImageVault()\" id=\""+
                    this.ControlButtonID+
                    "\" IsDisabled=\"true\" alt=\""+ 
                    this.EPiTranslate( "ButtonAltText", "Open ImageVault" ) +
                    "\">";
            }
        }
        public virtual string ControlButtonID
        {
            get
            {
                return this.UniquePluginName+"ControlButton";
            }
        }
        public virtual string CustomScripts
        {
            get
            {
                StringBuilder sb = new StringBuilder();
				
                // The DialogManager.js include is emitted first, ahead of the functions below.
                sb.Append( "\r\n\r\n<script src='"+
                    EPiBasePath +
                    "ImageStoreNet/Scripts/DialogManager.js' type='text/javascript'></script>" );

                sb.Append( "\r\n\r\n<script language='JavaScript'>" );
                // Disable and Enable toggle the button by rewriting its image name and its
                // IsDisabled attribute. Both do nothing if the button is not on the page.
                sb.Append( "\r\nfunction "+this.UniquePluginName+"DisableButton(){" );
                sb.Append( "\r\n\tvar butt = document.getElementById( '"+this.ControlButtonID+"' );" );
                sb.Append( "\r\n\tif( butt ){" );
                sb.Append( "\r\n\t\tvar tmp = '' + butt.src;" );
                sb.Append( "\r\n\t\ttmp = tmp.replace( '_off', '_disabled' );" );
                sb.Append( "\r\n\t\tbutt.src = tmp;" );
                sb.Append( "\r\n\t\tbutt.style.cursor = 'normal';" );
                sb.Append( "\r\n\t\tbutt.setAttribute( 'IsDisabled', 'true' );" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n}" );
                sb.Append( "\r\nfunction "+this.UniquePluginName+"EnableButton(){" );
                sb.Append( "\r\n\tvar butt = document.getElementById( '"+this.ControlButtonID+"' );" );
                sb.Append( "\r\n\tif( butt ){" );
                sb.Append( "\r\n\t\tvar tmp = '' + butt.src;" );
                sb.Append( "\r\n\t\ttmp = tmp.replace( '_disabled', '_off' );" );
                sb.Append( "\r\n\t\tbutt.src = tmp;" );
                sb.Append( "\r\n\t\tbutt.style.cursor = 'hand';" );
                sb.Append( "\r\n\t\tbutt.setAttribute( 'IsDisabled', 'false' );" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n}" );
                // Attaches the enable and disable functions to the button element as properties,
                // so other page script can switch the button without knowing the plugin name.
                // InitializingScriptCalls emits the call to this function.
                sb.Append( "\r\nfunction "+this.UniquePluginName+"InitControls(){" );
                sb.Append( "\r\n\tvar butt = document.getElementById( '"+this.ControlButtonID+"' );" );
                sb.Append( "\r\n\tif( butt ){" );
                sb.Append( "\r\n\t\tbutt.enableFunction = "+this.UniquePluginName+"EnableButton;" );
                sb.Append( "\r\n\t\tbutt.disableFunction = "+this.UniquePluginName+"DisableButton;" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n}" );
                sb.Append( "\r\nfunction "+this.UniquePluginName+"OpenImageVaultOLD(){" );
                sb.Append( "\r\n\tvar butt = document.getElementById( '"+this.ControlButtonID+"' );" );
                sb.Append( "\r\n\tif( butt ){" );
                sb.Append( "\r\n\t\tif( butt.getAttribute( 'IsDisabled' ) == 'true' ){" );
                sb.Append( "\r\n\t\t\treturn;" );
                sb.Append( "\r\n\t\t}" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n\tvar imgIDInput = document.getElementById( '"+this.ImageIDHiddenInputID+"' );" );
                sb.Append( "\r\n\tvar imgID = 0;" );
                sb.Append( "\r\n\tif( imgIDInput ){" );
                sb.Append( "\r\n\t\tif( ! isNaN( imgIDInput.value ) ){" );
                sb.Append( "\r\n\t\t\timgID = parseInt( imgIDInput.value );" );
                sb.Append( "\r\n\t\t}" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n\tvar valInp = document.getElementById( '"+this.ValueInputID+"' );" );
                sb.Append( "\r\n\tvar params = '?applicationMode="+this.DialogApplicationMode+"';" );
                sb.Append( "\r\n\tif( valInp ){" );
                sb.Append( "\r\n\t\tif( valInp.value && valInp.value.length > 0 ){" );
                sb.Append( "\r\n\t\t\tparams += '&imageId=' + imgID;" );
                sb.Append( "\r\n\t\t\tparams += '&ImageFilePath=' + escape(valInp.value);" );
                sb.Append( "\r\n\t\t\tif( valInp.value.toLowerCase().indexOf( 'filename_' ) > -1 ){" );
                sb.Append( "\r\n\t\t\t\tparams += '&showpage=showimage2.aspx&editImage=true';" );
                sb.Append( "\r\n\t\t\t}" );
                sb.Append( "\r\n\t\t}" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n\t//var ret = window.showModalDialog( '" + this.EPiBasePath + "ImageStoreNET/Edit/' + params, false, 'dialogWidth:750px;dialogHeight:710px;edge:raised;resizable:yes;scroll:yes;status:no;help:no' );" );

                sb.Append( "\r\n}" );
                sb.Append( "\r\n" );
                // Reads the current image id from the hidden input. It defaults to 0 when the
                // input is missing or when isNaN reports its value as not a number.
                sb.Append( "\r\nfunction "+this.UniquePluginName+"OpenImageVault(){" );
                sb.Append( "\r\n" );
                sb.Append( "\r\n\tvar imgIDInput = document.getElementById( '"+this.ImageIDHiddenInputID+"' );" );
                sb.Append( "\r\n\tvar imgID = 0;" );
                sb.Append( "\r\n\tif( imgIDInput ){" );
                sb.Append( "\r\n\t\tif( ! isNaN( imgIDInput.value ) ){" );
                sb.Append( "\r\n\t\t\timgID = parseInt( imgIDInput.value );" );
                sb.Append( "\r\n\t\t}" );
                sb.Append( "\r\n\t}" );

                sb.Append( "\r\n" );
                // The query starts with the mode. imageId and the escaped current URL are added
                // only when the value input holds a non-empty link. A link containing filename_ in
                // any case, such as FILENAME_, also adds showpage and editImage=true.
                sb.Append( "\r\n\tvar params = 'Default2.aspx?ApplicationMode2=" + this.DialogApplicationMode + "';" );
                sb.Append( "\r\n\tvar valInp = document.getElementById( '" + this.ValueInputID + "' );" );
                sb.Append( "\r\n	" );
                sb.Append( "\r\n\tif( valInp ){" );
                sb.Append( "\r\n\t\tif( valInp.value && valInp.value.length > 0 ){" );
                sb.Append( "\r\n\t\t\tparams += '&imageId=' + imgID;" );
                sb.Append( "\r\n\t\t\tparams += '&ImageFilePath=' + escape(valInp.value);" );
                sb.Append( "\r\n\t\t\tif( valInp.value.toLowerCase().indexOf( 'filename_' ) > -1 ){" );
                sb.Append( "\r\n\t\t\t\tparams += '&showpage=showimage2.aspx&editImage=true';" );
                sb.Append( "\r\n\t\t\t}" );
                sb.Append( "\r\n\t\t}" );
                sb.Append( "\r\n\t}" );
                sb.Append( "\r\n" );
                sb.Append( "\r\n\tvar dialogParams = new Object();" );
                sb.Append( "\r\n\tdialogParams.imageMap = false;" );
                sb.Append( "\r\n\tdialogParams.anchors = false;" );
                
                sb.Append( "\r\n\t" );
                // With root /cms/ this opens
                // /cms/ImageStoreNET/Edit/Default2.aspx?ApplicationMode2= followed by the mode and
                // any added parameters. The result goes to the dialogCallBack function generated
                // below, and the UI culture is passed as the last argument.
                sb.Append( "\r\n\tIV.OpenDialog( '" + this.EPiBasePath + "ImageStoreNET/Edit/'+ params, " + this.UniquePluginName + "dialogCallBack, null, \"width=750,height=710,resizable=yes,scrollbars=yes\", '"+this.CurrentUICultureName+"');" );
                sb.Append( "\r\n}" );
                
                sb.Append( "\r\n" ); 
                // An empty return is ignored. For a multi-image result only the first image is
                // used.
                sb.Append( "\r\nfunction "+this.UniquePluginName+"dialogCallBack(ret, args){" );
                sb.Append( "\r\n	if( ret ){" );
                sb.Append( "\r\n		var img = false;" );
                sb.Append( "\r\n		if( ret.isMultiImageArray ){" );
                sb.Append( "\r\n			img = ret[ 0 ];" );
                sb.Append( "\r\n		}else{" );
                sb.Append( "\r\n			img = ret;" );
                sb.Append( "\r\n		}" );
                sb.Append( "\r\n		if( img ){" );
                sb.Append( "\r\n			var imgIDInput = document.getElementById( '" + this.ImageIDHiddenInputID + "' );" );
                sb.Append( "\r\n			if( imgIDInput ){" );
                sb.Append( "\r\n				imgIDInput.value = img.ID;" );
                sb.Append( "\r\n			}" );
                // The display text is "Album/Title [ID]" when an album name comes back, "Title
                // [ID]" for a positive id without an album, and the translated edited-image label
                // otherwise. This matches the pattern GetAlbumAndName and DisplayValue produce on
                // the server.
                sb.Append( "\r\n			var disp = document.getElementById( '" + this.DisplayValueID + "' );" );
                sb.Append( "\r\n			if( disp ){" );
                sb.Append( "\r\n				if( img.AlbumName ){" );
                sb.Append( "\r\n					disp.value = img.AlbumName + '/' + img.Title + ' [' + img.ID + ']';" );
                sb.Append( "\r\n				}else{" );
                sb.Append( "\r\n					if( img.ID > 0 ){" );
                sb.Append( "\r\n						disp.value = img.Title + ' [' + img.ID + ']';" );
                sb.Append( "\r\n					}else{" );
                sb.Append( "\r\n						disp.value = '[" + this.EPiTranslate( "DisplayValueEditedImage", "Edited image" ) + "]';" );
                sb.Append( "\r\n					}" );
                sb.Append( "\r\n				}" );
                sb.Append( "\r\n			}" );
                sb.Append( "\r\n			var valInp = document.getElementById( '" + this.ValueInputID + "' );" );
                sb.Append( "\r\n			if( valInp ){" );
                sb.Append( "\r\n				valInp.value = img.URL;" );
                sb.Append( "\r\n			}" );
                // Only information plugins fill the alt text input, and only when it is empty and
                // the image carries alt text, so text the user typed is kept.
                if( PluginType == BeldaviaLinkEditorPluginType.Information ){
                    sb.Append( "\r\n			var altInput = document.getElementById( 'linkContentImageAltTextInput' );" );
                    sb.Append( "\r\n			if( altInput ){" );
                    sb.Append( "\r\n				if( altInput.value == '' ){" );
                    sb.Append( "\r\n					if( img.AltText ){" );
                    sb.Append( "\r\n						altInput.value = img.AltText;" );
                    sb.Append( "\r\n					}" );
                    sb.Append( "\r\n				}" );
                    sb.Append( "\r\n			}" );
                }
                sb.Append( "\r\n		}else{" );
                sb.Append( "\r\n			//alert( 'no return value...??' );" );
                sb.Append( "\r\n		}" );
                sb.Append( "\r\n	}" );
                sb.Append( "\r\n}" );
                
                sb.Append( "\r\n</script>\r\n" );
                
                return sb.ToString();
            }
        }
        /// <summary>
        /// Must run after CustomScripts and ControlButton are in the page, since InitControls looks
        /// up the button by its id.
        /// </summary>
        public virtual string InitializingScriptCalls
        {
            get
            {
                return "\r\n" + this.UniquePluginName + "InitControls();\r\n";
            }
        }
        public virtual string CustomInvisibleHTML{
            get{
                // Writes the hidden inputs that the scripts read and update. The link is
                // HTML-attribute-encoded, and the id is 0 when no URL has been parsed.
                return "\r\n<input type='hidden' id='" + this.ValueInputID + "' value=\"" + 
                    HttpUtility.HtmlAttributeEncode( this.url ) + 
                    "\">\r\n<input type='hidden' id='" + 
                    this.ImageIDHiddenInputID + "' value='" +
                    ( this.ub == null ? 0 : this.ub.Id ) +
                    "'>\r\n";
            }
        }

        /// <summary>
        /// Set by ValidateURL and read by CustomInvisibleHTML and by DisplayValue in the
        /// subclasses.
        /// </summary>
        protected ImageStoreNET.Classes.Util.UrlBuilder ub;
        protected string url;
        public virtual bool ValidateURL(string link)
        {
            // ub is overwritten on every call, so a failed parse leaves it null while url keeps
            // the last accepted link.
            ub = ImageStoreNET.Classes.Util.UrlBuilder.ParseUrl(link);
            if (ub != null)
            {
                this.url = link;
                return true;
            }
            return false;
        }
        public virtual string ValueInputID{
            get{
                return this.UniquePluginName+"HiddenIVURL"; 
            }
        }
        /// <summary>
        /// Keys are prefixed, so ButtonAltText is looked up as
        /// /ImageStoreEPi/BeldaviaLinkEditorPlugin/ButtonAltText, with fallBack passed as the
        /// default text.
        /// </summary>
        protected string EPiTranslate( string that, string fallBack ){
            return DataFactory.Instance.IConfig
                .Translate("/ImageStoreEPi/BeldaviaLinkEditorPlugin/" + that, fallBack);
        }
        /// <summary>
        /// Returns "album/default metadata value [id]" built from the stored data object, or null
        /// when the id yields no data object.
        /// </summary>
        public string GetAlbumAndName( int fileId )
        {
            ImageStoreNET.Classes.Data.DataObject dataObject;
            DataFactory.Instance.GetDataObject(fileId, out dataObject);
            if (dataObject != null)
            {
                return dataObject.TranslatedAlbumName + "/" + dataObject.MetaDataDefaultValue + " [" + dataObject.Id + "]";
            }
            return null;
        }
    }
}
