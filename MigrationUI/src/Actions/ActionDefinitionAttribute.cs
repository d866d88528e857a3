/*
 * Marks an action class with its kind, its run order within that kind and a description, as the
 * Analyze and Perform actions here use it.
 */
using System;

namespace MigrationUI.Actions
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionDefinitionAttribute : Attribute
    {
        public ActionTypeEnum ActionType {
            get { return _actionType; }
        }

        /// <summary>
        /// Lower values run earlier within the same action type.
        /// </summary>
        public int ActionPriority {
            get { return _actionPriority; }
        }

        public string ActionDescription {
            get { return _actionDescription; }
        }

        /// <summary>
        /// The values are set only here and are exposed through getter-only properties. The
        /// description is kept as given.
        /// </summary>
        public ActionDefinitionAttribute(ActionTypeEnum type, int priority, string description) {
            _actionType = type;
            _actionPriority = priority;
            _actionDescription = description;
        }

        private ActionTypeEnum _actionType;
        private int _actionPriority;
        private string _actionDescription;
    }
}
