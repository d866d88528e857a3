/*
 * Executable action with priority, description and kind, reporting through an analysis host.
 */
namespace MigrationUI.Interfaces
{
  using MigrationUI.Actions;

  public interface IAction
  {
    void Execute(IAnalyseHost analyseHost);

    int Priority { get; }

    string Description { get; }

    ActionTypeEnum ActionType { get; }
  }
}
