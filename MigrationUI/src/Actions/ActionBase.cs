/*
 * Actions take their priority, description and type from the ActionDefinitionAttribute on the
 * concrete class. The attribute is read once at construction, and the properties return its
 * values, so a subclass only implements Execute.
 */
using log4net;
using MigrationUI.Interfaces;

namespace MigrationUI.Actions
{
    /// <summary>
    /// Base of every migration step; priority, description and type come from the class's
    /// ActionDefinitionAttribute.
    /// </summary>
    public abstract class ActionBase : IAction
    {
        protected readonly ILog Log;
        private readonly ActionDefinitionAttribute _definition;

        protected ActionBase()
        {
            Log = LogManager.GetLogger(GetType());
            // The concrete class must carry the attribute. Without it, _definition is null and
            // every property read throws NullReferenceException.
            _definition = (ActionDefinitionAttribute)ActionUtility.QueryActionAttribute(typeof(ActionDefinitionAttribute), GetType());
        }

        public abstract void Execute(IAnalyseHost analyseHost);

        public int Priority
        {
            get { return _definition.ActionPriority; }
        }

        public string Description
        {
            get { return _definition.ActionDescription; }
        }

        public ActionTypeEnum ActionType
        {
            get { return _definition.ActionType; }
        }
    }
}
