/*
 * Receives leveled log messages and status text reported during action execution.
 */
namespace MigrationUI.Actions
{
  using MigrationUI.Data;

  public interface IAnalyseHost
  {
    void Log(Level level, string message);

    void Status(string message);
  }
}
