/*
 * Three action kinds; Undefined is the default zero value.
 */
namespace MigrationUI.Actions
{
  public enum ActionTypeEnum 
  {
    Undefined,
    Analyze,
    Perform
  }
}
