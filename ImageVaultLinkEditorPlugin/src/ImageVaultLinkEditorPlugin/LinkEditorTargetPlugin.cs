/*
 * The target-type link editor plugin for file links. It opens the ImageVault dialog in
 * image-selection mode and shows the chosen image as album, name and id, relying on the base
 * ValidateURL to have parsed the link first.
 */
using System;

using ImageStoreNET.Classes.Data;

namespace ImageVaultLinkEditorPlugin
{
    public class LinkEditorTargetPlugin : LinkEditorPluginBase
    {
        /// <summary>
        /// Uses the same lazy pattern as the information plugin: int.MinValue means unresolved, and
        /// SelectImage is the mode placed into the dialog URL.
        /// </summary>
        private int _dialogApplicationMode = int.MinValue;
        protected override int DialogApplicationMode
        {
            get
            {
                if( _dialogApplicationMode == int.MinValue ){
                    _dialogApplicationMode = (int)ApplicationModes2.SelectImage;
                }
                return _dialogApplicationMode;
            }
        }
        public LinkEditorTargetPlugin()
            : base()
        {

        }
        public override BeldaviaLinkEditorPluginType PluginType{
            get{
                return BeldaviaLinkEditorPluginType.Target;
            }
        }
        public override BeldaviaLinkEditorPluginTargetArea TargetArea{
            get{
                return BeldaviaLinkEditorPluginTargetArea.File;
            }
        }
        public override string UniquePluginName{
            get{
                return "ImageVaultLinkEditorTargetImagePlugin";
            }
        }
        public override string ShortDescription
        {
            get
            {
                return EPiTranslate("ShortDescription", "ImageVault file");
            }
        }
        private string _displayValue;
        public override string DisplayValue{
            get{
                if( _displayValue == null ){
                    // Both the URL and the parsed builder must be present. A positive id gives
                    // "Album/Name [id]", and an id of zero or less with a filename gives the
                    // translated edited-image label. Otherwise nothing is cached and the value is
                    // recomputed on the next read.
                    if( this.url != null && ub != null ){
                        if (ub.Id > 0)
                        {
                            try{
                                _displayValue = GetAlbumAndName(ub.Id);
                            }catch( Exception e ){
                                _displayValue = e.Message;
                            }
                        }else{
                            if( this.ub.Filename != null ){
                                _displayValue = "[" + EPiTranslate( "DisplayValueEditedImage", "Edited image" ) + "]";
                            }
                        }
                    }
                }
                return _displayValue;
            }
        }
    }
}
