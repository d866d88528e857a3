/*
 * The information-type link editor plugin, which opens the ImageVault dialog in SelectInsert mode
 * and has no target area. Its display text comes from the UrlBuilder that the base ValidateURL
 * stores, so ValidateURL must have succeeded before DisplayValue is read.
 */
using System;

using ImageStoreNET.Classes.Data;

namespace ImageVaultLinkEditorPlugin
{
    public class LinkEditorInformationPlugin : LinkEditorPluginBase
    {
        public LinkEditorInformationPlugin()
            : base()
        {

        }
        /// <summary>
        /// int.MinValue means not yet resolved. The mode is fixed on first read and is embedded in
        /// the dialog query string by the base scripts.
        /// </summary>
        private int _dialogApplicationMode = int.MinValue;
        protected override int DialogApplicationMode
        {
            get
            {
                if( _dialogApplicationMode == int.MinValue ){
                    _dialogApplicationMode = (int)ApplicationModes2.SelectInsert;
                }
                return _dialogApplicationMode;
            }
        }
        public override BeldaviaLinkEditorPluginType PluginType{
            get{
                return BeldaviaLinkEditorPluginType.Information;
            }
        }
        public override BeldaviaLinkEditorPluginTargetArea TargetArea{
            get{
                return BeldaviaLinkEditorPluginTargetArea.None;
            }
        }
        public override string UniquePluginName{
            get{
                return "ImageVaultLinkEditorInformationImagePlugin";
            }
        }
        public override string ShortDescription
        {
            get
            {
                return EPiTranslate("InformationPlugin/ShortDescription", "ImageVault Image");
            }
        }
        private string _displayValue;
        public override string DisplayValue{
            get{
                // The value is cached once it is non-null. If no URL was validated, or the image
                // has neither an id nor a filename, it stays null and is recomputed on the next
                // read. A lookup failure shows the exception message in place of the name.
                if( _displayValue == null ){
                    if( this.url != null ){
                        if (ub.Id > 0)
                        {
                            try
                            {
                                _displayValue = GetAlbumAndName(ub.Id);
                            }
                            catch (Exception e)
                            {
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
