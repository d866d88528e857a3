namespace MigrationUI.Data.Iv3
{
  /// <summary>
  /// Migration operations
  /// </summary>
  public enum MigrationOperation
  {
    /// <summary>
    /// None is the default value when no operation has been chosen.
    /// </summary>
    None,
    Add,
    Reuse,
    Delete
  }
}
