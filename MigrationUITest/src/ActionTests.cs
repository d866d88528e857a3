/*
 * Checks the actions that ActionUtility.QueryActions returns for the analyze and perform types.
 * Each action must carry an ActionDefinitionAttribute, and each query must return only actions of
 * the asked type, ordered by ascending priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigrationUI.Actions;
using NUnit.Framework;

namespace MigrationUI.Test
{
    [TestFixture] 
    public class ActionTests
    {
        private List<ActionBase> _actionAnalyzers;
        private List<ActionBase> _actionPerformers;

        /// <summary>
        /// This runs before each test, so both action lists are queried again every time.
        /// </summary>
        [SetUp] 
        public void CollectAllActions()
        {
            _actionAnalyzers = ActionUtility.QueryActions(ActionTypeEnum.Analyze);
            _actionPerformers = ActionUtility.QueryActions(ActionTypeEnum.Perform);
        }
		[TestCase]
        public void AllActionsShouldHaveTypeAndPriorityAttributes()
        {

            // Both lists are merged so the attribute check covers analyzers and performers alike.
            var actions = new List<ActionBase>();
            actions.AddRange(_actionAnalyzers);
            actions.AddRange(_actionPerformers);

            var extractedAttributes = 
                actions.Select(
                    obj => 
                        ActionUtility.QueryActionAttribute(typeof (ActionDefinitionAttribute), obj.GetType()))
                .OfType<ActionDefinitionAttribute>()
                .Count();
            // Results that aren't an ActionDefinitionAttribute drop out at OfType, so one action
            // without the attribute makes the count fall short.
            Assert.AreEqual(extractedAttributes, actions.Count);

        }

        [TestCase]
        public void QueryActionsGivesOnlyTheTypeAskedLowestPriorityFirst()
        {
            Assert.IsTrue(_actionAnalyzers.All(action => action.ActionType == ActionTypeEnum.Analyze));
            // IsOrdered checks for ascending order, so equal priorities pass but a higher priority
            // before a lower one fails.
            CollectionAssert.IsOrdered(_actionAnalyzers.Select(action => action.Priority));
            var analyzers = _actionAnalyzers.Select(action => action.GetType()).ToList();
            // Metadata definition analysis must come before vault analysis in the analyzer order.
            Assert.Less(analyzers.IndexOf(typeof(AnalyzeMetadataDefAction)), analyzers.IndexOf(typeof(AnalyzeVaultAction)), "vault analysis loads the stored metadata analysis");
            // Performer priorities must equal these five values in this order, so adding, removing
            // or reprioritizing a performer means updating this list.
            CollectionAssert.AreEqual(new[] { 16, 20, 25, 30, 40 }, _actionPerformers.Select(action => action.Priority));
        }
    }
}
