/*
 * Decides, one ImageVault 3 metadata field at a time, whether an existing ImageVault 4
 * source-value metadata definition can be reused or a new one must be planned. It also decides
 * which source definitions the chosen definition should map from. Analyze matches by
 * case-insensitive name and converted value type, renames on a type clash, and reports the outcome
 * through the base class callbacks. AnalyzeMappings then turns the field's IPTC key into a mapping
 * entry on the chosen definition, numbered one above the highest existing priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MigrationUI.Data.Iv3;
using ImageVault.Common.Data;
using ImageStoreNET.Classes.Data;

namespace MigrationUI.Actions.Analyzers
{
    public class MetaDataAnalyzer : AnalyzerBase<Iv3MetaData, MetadataDefinition>
    {
        public MetaDataAnalyzer(IAnalyseHost analyseHost) : base(analyseHost)
        {
        }

        public override void Analyze(Iv3MetaData metadata)
        {
            // Only SourceValue definitions are candidates for reuse; the free-name search below
            // checks all target definitions.
            List<MetadataDefinition> sourceMetaDataDefinitions =
                TargetValues.FindAll(definition => definition.MetadataDefinitionType == MetadataDefinitionTypes.SourceValue).ToList();
            MetadataDefinition wrongTypeMetaDefinition = sourceMetaDataDefinitions.FirstOrDefault(md => md.Name.ToLower() == metadata.Name.ToLower() && md.MetadataType != ConvertMetaDataType(metadata.MetaDataType.ValueType));
            MetadataDefinition metaDefinition = sourceMetaDataDefinitions.FirstOrDefault(md => md.Name.ToLower() == metadata.Name.ToLower() && md.MetadataType == ConvertMetaDataType(metadata.MetaDataType.ValueType));
            // Reuse needs both a case-insensitive name match and an equal converted type; mappings
            // are then added to that existing definition object itself.
            if (metaDefinition != null)
            {
                // An empty source description never triggers the notice.
                if (metadata.Description != "" && metaDefinition.Description != metadata.Description)
                {
                    OnInfo(metadata, "The description for Metadata '" + metadata.Name + "' ('" + metadata.Description + "'), will not be transferred to IV4.");
                }
                AnalyzeMappings(metadata, metaDefinition);
                OnUseExisting(metadata, metaDefinition);
                return;
            }
            string tmpName = metadata.Name;
            // On a type clash, a numeric suffix is appended until no target definition of any type
            // has that name: if "Date" and "Date1" exist, the new name is "Date2". Without a clash
            // the original name is kept.
            if (wrongTypeMetaDefinition != null)
            {
                int i = 1;
                OnWarning(metadata, AnalyzerWarnings.MddSameNameDifferentTypes);
                do
                {
                    tmpName = metadata.Name + i;
                    metaDefinition = TargetValues.FirstOrDefault(md => md.Name.ToLower() == tmpName.ToLower());
                    i++;
                } while (metaDefinition != null);
            }
            MetadataDefinition newMetaDefinition = new MetadataDefinition
                                                       {
                                                           MetadataDefinitionType = MetadataDefinitionTypes.SourceValue,
                                                           Name = tmpName,
                                                           Description = metadata.Description,
                                                           MetadataType = ConvertMetaDataType(metadata.MetaDataType.ValueType),
                                                       };
            AnalyzeMappings(metadata,newMetaDefinition);

            OnAddNew(metadata, newMetaDefinition);
        }

        /// <summary>
        /// Date, Number and Text map to DateTime, Int and String; every other value type becomes
        /// Undefined, so two fields of unsupported types count as the same type.
        /// </summary>
        private MetadataTypes ConvertMetaDataType(MetaDataTypeValueTypes iv3MetaDataType)
        { 
            switch (iv3MetaDataType)
            {
                case MetaDataTypeValueTypes.Date:
                    return MetadataTypes.DateTime;
                case MetaDataTypeValueTypes.Number:
                    return MetadataTypes.Int;
                case MetaDataTypeValueTypes.Text:
                    return MetadataTypes.String;
                default:
                    return MetadataTypes.Undefined;
            }
        }

        private void AnalyzeMappings(Iv3MetaData md3, MetadataDefinition md4)
        {
            // Fields with an IptcKeyID of zero or less get no mapping and no warning.
            if (md3.IptcKeyID > 0)
            {
                if (md3.IptcKey.Name.StartsWith("Iptc"))
                {
                    AnalyzeIptcMapping(md3.IptcKey.Name, md3,md4);
                }
                else
                {
                    AnalyzeNonIptcMapping(md3.IptcKey.Name, md3, md4);
                }
            }
            
        }

        private void AnalyzeIptcMapping(string key, Iv3MetaData md3, MetadataDefinition md4)
        {
            // Removes every occurrence of "Iptc", so "IptcCaption" is looked up as "Caption".
            AnalyzeNonIptcMapping(key.Replace("Iptc", ""), md3,md4);
        }

        private void AnalyzeNonIptcMapping(string key, Iv3MetaData md3, MetadataDefinition md4)
        {
            // Unlike Analyze, this lookup is case-sensitive and ignores the definition type.
            MetadataDefinition sourceMdd = TargetValues.FirstOrDefault(mdd => mdd.Name == key);
            if (sourceMdd != null)
            {
                MetadataDefinitionMapping mapping = new MetadataDefinitionMapping();
                mapping.MetadataDefinition = sourceMdd;
                mapping.Priority = 1;
                if (md4.SourceMetadataDefinitions.Count > 0)
                {
                    // A source already mapped with the same type and name is not added twice and
                    // raises no warning.
                    if (md4.SourceMetadataDefinitions.Find(
                         definitionMapping =>
                         definitionMapping.MetadataDefinition.MetadataDefinitionType == sourceMdd.MetadataDefinitionType &&
                         definitionMapping.MetadataDefinition.Name == sourceMdd.Name) != null)
                    {
                        return;
                    }
                    // Sorting by priority makes Last() the highest: existing priorities 1 and 3
                    // give the new mapping priority 4.
                    md4.SourceMetadataDefinitions.Sort((mapping1, definitionMapping) => Comparer.Default.Compare(mapping1.Priority, definitionMapping.Priority));
                    mapping.Priority = md4.SourceMetadataDefinitions.Last().Priority + 1;
                    OnWarning(md3, AnalyzerWarnings.MddOtherSourceMddsExists);
                }
                OnInfo(md3, "Metadata Mapping, '" + sourceMdd.Name + "', will be appended to MetadatDefinition '" + md4.Name + "'.");
                md4.SourceMetadataDefinitions.Add(mapping);
            }
            else
            {
                OnWarning(md3, AnalyzerWarnings.MddSourceMddIsMissing);
            }
            
        }

    }
}
