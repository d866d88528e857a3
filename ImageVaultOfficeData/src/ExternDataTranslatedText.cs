/*
 * Pairs a lookup key with its text as plain data.
 */
namespace ImageVaultOfficeData
{
    public class ExternDataTranslatedText
    {
        public string Key { get; set; }
        public string Text { get; set; }
    }
}
