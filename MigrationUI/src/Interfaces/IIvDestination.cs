namespace MigrationUI.Interfaces
{
  using System.Collections.Generic;
  using ImageVault.Common.Data;

  /// <summary>
  /// Represent an Iv4 instance.
  /// </summary>
  public interface IIvDestination : IIvInstance
  {
    /// <summary>
    /// Gets a list of all categories.
    /// </summary>
    /// <returns>The categories.</returns>
    List<Category> GetCategories();

    /// <summary>
    /// Add a category.
    /// </summary>
    /// <param name="category">The category to add.</param>
    /// <returns>An integer if successful, otherwise -1.</returns>
    int AddCategory(Category category);

    /// <summary>
    /// Returns the metadata definitions that exist on the destination, used to detect name clashes
    /// and definitions to reuse.
    /// </summary>
    List<MetadataDefinition> GetMetadataDefinitions();

    /// <summary>
    /// Creates the definition, or updates the existing one, and returns an integer result.
    /// </summary>
    int CreateOrUpdateMetadaDefinition(MetadataDefinition def);

    List<MediaFormatBase> GetMediaFormats();

    /// <summary>
    /// Returns the format object produced by the destination.
    /// </summary>
    MediaFormatBase AddMediaFormat(MediaFormatBase format);
  }
}
