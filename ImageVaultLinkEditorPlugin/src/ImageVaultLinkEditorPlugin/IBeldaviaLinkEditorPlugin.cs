/*
 * Declares the contract a link editor plugin fulfils: its kind and target area, the HTML, script
 * and element IDs it adds to the editor page, and a URL check that decides whether the plugin
 * handles a given link.
 */
namespace ImageVaultLinkEditorPlugin
{
    public enum BeldaviaLinkEditorPluginType
    {
        Information = 1,
        Target = 2
    }
    public enum BeldaviaLinkEditorPluginTargetArea
    {
        WebbPage = 1,
        File = 2,
        MailTo = 3,
        /// <summary>
        /// 255 marks plugins with no target area, which is what the information plugin returns.
        /// </summary>
        None = 255
    }
    public interface IBeldaviaLinkEditorPlugin
    {
        BeldaviaLinkEditorPluginType PluginType{get;}
        BeldaviaLinkEditorPluginTargetArea TargetArea{get;}
        string UniquePluginName{get;}
        string ShortDescription{get;}
        string DisplayValue{get;}

        string DisplayValueID{get;}
        string ControlButton { get; }
        string ControlButtonID { get; }
        string CustomScripts { get; }
        string InitializingScriptCalls { get; }
        string CustomInvisibleHTML { get; }
        string ValueInputID{get;}
        bool ValidateURL(string url);
    }
}
