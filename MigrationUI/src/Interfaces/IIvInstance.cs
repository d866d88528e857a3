namespace MigrationUI.Interfaces
{
  using MigrationUI.Data;

  /// <summary>
  /// Represent a ImageVault instance.
  /// </summary>
  public interface IIvInstance
  {
    /// <summary>
    /// Connect to ImageVault instance.
    /// </summary>
    /// <param name="config">The configuration helper.</param>
    /// <returns>True if connecting was successful, otherwise false.</returns>
    bool Connect(ConfigurationHelper config);

    /// <summary>
    /// Disconnect from ImageVault instance.
    /// </summary>
    void Disconnect();
  }
}
