/*
 * Describes one metadata field by id, name, translated name, value and description, together with
 * whether it is mandatory and its type by id, name and a further type string.
 */
namespace ImageVaultOfficeData
{
    public class ExternMetaData
    {
        public ExternMetaData()
        {

        }

        public int MetaDataID { get; set; }
        public string Name { get; set; }
        public string TranslatedName { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool Mandatory { get; set; }
        public int MetaDataTypeID { get; set; }
        public string MetaDataTypeName { get; set; }
        public string MetaDataType { get; set; }
    }
}
