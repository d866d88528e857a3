/*
 * Finds the action classes by reflection and reads their definition attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MigrationUI.Actions
{
    public static class ActionUtility
    {
        /// <summary>
        /// Creates every action of the given type, lowest priority first.
        /// </summary>
        public static List<ActionBase> QueryActions(ActionTypeEnum actionType)
        {
            // Scans ActionBase's assembly for concrete subclasses, drops those with no attribute
            // or another action type, and sorts by ascending priority before creating each one.
            // For example, Perform actions at 25 and 30 come out vault first, then categories.
            // Passing true allows non-public constructors.
            return typeof(ActionBase).Assembly.GetTypes()
                .Where(type => !type.IsAbstract && typeof(ActionBase).IsAssignableFrom(type))
                .Select(type => new { Type = type, Definition = QueryActionAttribute(typeof(ActionDefinitionAttribute), type) as ActionDefinitionAttribute })
                .Where(action => action.Definition != null && action.Definition.ActionType == actionType)
                .OrderBy(action => action.Definition.ActionPriority)
                .Select(action => (ActionBase)Activator.CreateInstance(action.Type, true))
                .ToList();
        }

        public static Attribute QueryActionAttribute(Type attributeType, Type type)
        {
            return Attribute.GetCustomAttribute(type, attributeType);
        }
    }
}
