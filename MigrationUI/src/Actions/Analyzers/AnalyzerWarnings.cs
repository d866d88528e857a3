namespace MigrationUI.Actions.Analyzers
{
  /// <summary>
  /// Defines analyser warnings.
  /// </summary>
  public enum AnalyzerWarnings
  {
    /// <summary>
    /// A metadata definition with same name and different types exists.
    /// </summary>
    MddSameNameDifferentTypes,

    /// <summary>
    /// A reusable metadata definition's source is missing.
    /// </summary>
    MddSourceMddIsMissing,

    /// <summary>
    /// Another metadata definition that reuses same iv3 source exists.
    /// </summary>
    MddOtherSourceMddsExists,

    /// <summary>
    /// A media format with same as an existent media format exists.
    /// </summary>
    MfSameNameExists,

    /// <summary>
    /// Raised for a media format using EPS, which is not supported.
    /// </summary>
    MfEpsNotSupported
  }
}
