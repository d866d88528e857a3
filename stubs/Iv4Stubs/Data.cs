// Stand-in for the destination archive (IV4): the data types of ImageVault.Common.Data that the migration uses.
// Plain POCOs so DataContractSerializer can write them (analysis exports and the stand-in's store).
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ImageVault.Common.Data
{
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Language
    {
        public int Id { get; set; }
        public string LanguageCode { get; set; }
    }

    public enum MetadataDefinitionTypes { SourceValue, User }

    public enum MetadataTypes { Undefined, DateTime, Int, String, Text, LongText }

    public class MetadataDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public MetadataTypes MetadataType { get; set; }
        public MetadataDefinitionTypes MetadataDefinitionType { get; set; }
        public bool IsMultilingual { get; set; }
        public bool IsReadOnly { get; set; }
        public List<MetadataDefinitionMapping> SourceMetadataDefinitions { get; set; } = new List<MetadataDefinitionMapping>();
    }

    public class MetadataDefinitionMapping
    {
        public MetadataDefinition MetadataDefinition { get; set; }
        public int Priority { get; set; }
    }

    public enum MediaFormatOutputTypes { Original, Jpeg, Gif, Png, Tiff }

    public class MediaFormatBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool? SystemFormat { get; set; }
        public MediaFormatOutputTypes MediaFormatOutputType { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    [System.Flags]
    public enum VaultRoles { None = 0, Read = 1, FullControl = 2, Administrate = 4 }

    public class VaultAccess
    {
        public string Identity { get; set; }
        public VaultRoles Role { get; set; }
    }

    public class VaultMetadataDefinition
    {
        public bool IsMandatory { get; set; }
        public MetadataDefinition MetadataDefinition { get; set; }
    }

    public class Vault
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<VaultMetadataDefinition> MetadataDefinitions { get; set; } = new List<VaultMetadataDefinition>();
        public List<VaultAccess> AccessList { get; set; } = new List<VaultAccess>();
    }

    /// <summary>One value of a media item; LanguageId null = the language-neutral value.</summary>
    [KnownType(typeof(MetadataDateTime))]
    public class Metadata
    {
        public int MetadataDefinitionId { get; set; }
        public string Name { get; set; }
        public int? LanguageId { get; set; }
        public object Value { get; set; }

        // The bool arguments are taken as the callers pass them; the stand-in gives them no meaning.
        public static Metadata CreateInstance(MetadataDefinition definition, int? languageId, bool flag1, bool flag2)
        {
            var metadata = definition.MetadataType == MetadataTypes.DateTime ? new MetadataDateTime() : new Metadata();
            metadata.MetadataDefinitionId = definition.Id;
            metadata.Name = definition.Name;
            metadata.LanguageId = languageId;
            return metadata;
        }

        public static Metadata CreateInstance(MetadataDefinition definition, int? languageId, bool flag1, bool flag2, bool flag3, bool flag4)
        {
            return CreateInstance(definition, languageId, flag1, flag2);
        }
    }

    /// <summary>Metadata of a DateTime definition; its Value is a DateTime.</summary>
    public class MetadataDateTime : Metadata
    {
    }

    public class MediaItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int VaultId { get; set; }
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<Metadata> Metadata { get; set; } = new List<Metadata>();
    }
}
