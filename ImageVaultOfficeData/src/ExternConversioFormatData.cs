/*
 * Describes one conversion format by id and translated name, each kept in a private field behind a
 * public property.
 */
namespace ImageVaultOfficeData
{
    public class ExternConversioFormatData:ExternDataBase
    {
        private int _id;
        private string _translatedName;
        public ExternConversioFormatData(int id,string translatedName)
        {
            _id = id;
            _translatedName = translatedName;
        }

        public ExternConversioFormatData()
        {
        }

        /// <summary>
        /// The new keyword hides the inherited Id with a separate field, so code reading Id through
        /// an ExternDataBase reference gets the base value, not _id.
        /// </summary>
        public new int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public string TranslatedName
        {
            get
            {
                return this._translatedName;
            }
            set
            {
                this._translatedName = value;
            }
        }
    }
}
