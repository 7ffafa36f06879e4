/*
 * Turns a setting object into runtime expression trees and dispatches to them. OnInit skips null
 * or invalid entries and builds one tree per entry, throwing on a repeated key. Query trees are
 * indexed by property key, then component key; event trees are indexed by event key. OnEvent runs
 * the one tree for the event key, while OnQuery runs every tree under the queried property whose
 * component the query requires. Each run gets its own pooled context, released by using once the
 * tree finishes.
 */
using System.Collections.Generic;
using Utility.DataStructure;
using Utility.ExpressionTree;

namespace Utility.GameSystem.LogicFramework.Effector
{
    public class LogicEffectorSetting : LogicSetting<LogicEffectorSettingObject>
    {
        private readonly Dictionary<string, string, ExpTree> m_onQueryExpTrees = new Dictionary<string, string, ExpTree>();
        private readonly Dictionary<string, ExpTree> m_onEventExpTrees = new Dictionary<string, ExpTree>();

        protected override void OnInit()
        {
            base.OnInit();

            // Clearing first lets OnInit run again without the duplicate-key check tripping over
            // entries from an earlier build.
            m_onQueryExpTrees.Clear();
            foreach (var onQuerySetting in SettingObject.onQuerySettings)
            {
                if (onQuerySetting == null || !onQuerySetting.IsValid())
                {
                    continue;
                }

                var propertyComponent = onQuerySetting.propertyComponent;
                var expTree = ExpTree.SpawnTree<ExpTree>(onQuerySetting.expressionTree.GetSetting());
                if (m_onQueryExpTrees.ContainsKey(propertyComponent.PropertyKey, propertyComponent.ComponentKey))
                {
                    throw new System.Exception("repeated query property key: " + propertyComponent.GetFullKey());
                }

                m_onQueryExpTrees[propertyComponent.PropertyKey, propertyComponent.ComponentKey] = expTree;
                expTree.Name = "OnQuery: " + propertyComponent.GetFullKey();
            }

            m_onEventExpTrees.Clear();
            foreach (var onEventSetting in SettingObject.onEventSettings)
            {
                if (onEventSetting == null || !onEventSetting.IsValid())
                {
                    continue;
                }

                var expTree = ExpTree.SpawnTree<ExpTree>(onEventSetting.expressionTree.GetSetting());
                if (m_onEventExpTrees.ContainsKey(onEventSetting.eventKey))
                {
                    throw new System.Exception("repeated event key: " + onEventSetting.eventKey);
                }

                m_onEventExpTrees[onEventSetting.eventKey] = expTree;
                expTree.Name = "OnEvent: " + onEventSetting.eventKey;
            }
        }

        protected override bool OnEvent(OnEventContext context)
        {
            if (m_onEventExpTrees.TryGetValue(context.Key, out var expTree))
            {
                // The using declaration returns the context to the pool when this block exits,
                // after Execute has finished.
                using var effectorContext = LogicEffectorContext_OnEvent.Spawn(context);
                expTree.Execute(effectorContext);
                return true;
            }

            return false;
        }

        protected override bool OnQuery(OnQueryContext context)
        {
            // expTrees is the inner map from component key to tree for this property key.
            if (m_onQueryExpTrees.TryGetValue(context.Key, out var expTrees))
            {
                bool queryThisEntity = false;
                foreach (var pair in expTrees)
                {
                    string effectorKey = pair.Key;
                    var expTree = pair.Value;
                    // Require filters by component, and the method returns true if at least one
                    // tree ran. For example, with two components configured and only one required,
                    // one tree runs and the result is true.
                    if (context.Require(effectorKey))
                    {
                        queryThisEntity = true;
                        using var effectorContext = LogicEffectorContext_OnQuery.Spawn(context, effectorKey);                        
                        expTree.Execute(effectorContext);
                    }
                }

                return queryThisEntity;
            }

            return false;
        }
    }
}
