namespace MigrationUI.Interfaces
{
  using System.Collections.Generic;
  using ImageStoreNET.Classes.Data;
  using MigrationUI.Data.Iv3;

  /// <summary>
  /// Represent an Iv3 instance.
  /// </summary>
  public interface IIvSource : IIvInstance
  {
    /// <summary>
    /// Gets a list of all categories.
    /// </summary>
    /// <returns>The categories.</returns>
    IEnumerable<Iv3Category> GetCategories();

    /// <summary>
    /// Gets a list of all metadata definitions.
    /// </summary>
    /// <returns>The metadata definitions.</returns>
    MetaDataList GetMetaDataDefinitions();

    /// <summary>
    /// Gets a list of all conversion formats.
    /// </summary>
    /// <returns>The conversion formats.</returns>
    ConversionFormatList GetConversionFormats();
  }
}
