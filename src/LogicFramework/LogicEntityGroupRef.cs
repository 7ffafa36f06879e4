/*
 * Keeps a smart collection of the entities tied to an owner through a group relation in step with
 * the central entity structure. It rebuilds only when the structure version number changes. A
 * dictionary keyed by id mirrors the collection, so the rebuild can diff cheaply and Contains can
 * answer by id. Init must run before any update, because updates read Owner and Relation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility.DataStructure.SmartCollection;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.GeneralObject;

namespace Utility.GameSystem.LogicFramework
{
    public class LogicEntityGroupRef<TEntity> : BaseSmartCollection<TEntity>, ILogicEntityRef, IReset
        where TEntity : ILogicEntity
    {
        private readonly Dictionary<Guid, TEntity> m_idItemDict = new Dictionary<Guid, TEntity>();
        private uint m_cachedVersionNum;

        public ILogicEntity Owner
        {
            get;
            private set;
        }

        public LogicRelationSetting Relation
        {
            get;
            private set;
        }

        public void Init(ILogicEntity owner, LogicRelationSetting relation)
        {
            Owner = owner;

            // Owner is assigned before this check, so a rejected relation still leaves Owner set.
            if (!relation.IsGroup)
            {
                throw new Exception("Relation is not group: " + relation.Key);
            }

            Relation = relation;

            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        protected override void OnUpdate()
        {
            // Diff example: the dict holds A and B, and the group now has B and C. B is found and
            // removed from the dict, and C goes into the set. A is left in the dict and is removed
            // from the collection, then C is added.
            if (m_cachedVersionNum != LogicCenterInternal.StructureVersionNumber)
            {
                m_cachedVersionNum = LogicCenterInternal.StructureVersionNumber;

                base.Update();

                using (var set = Buffers.SpawnSet<TEntity>())
                {
                    foreach (var entity in LogicCenterInternal.GetEntityGroup(Owner.Id, Relation))
                    {
                        // Remove returning false means the id was not tracked before, so the
                        // entity is new to the collection.
                        if (!m_idItemDict.Remove(entity.Id))
                        {
                            set.Add((TEntity)entity);
                        }
                    }

                    //remove old items
                    foreach (var entity in m_idItemDict.Values)
                    {
                        Remove(entity);
                    }

                    //add new items
                    foreach (var entity in set)
                    {
                        try
                        {
                            Add(entity);
                        }
                        catch (Exception)
                        {
                            // Logs the entity name and rethrows, so the original exception still
                            // reaches the caller.
                            Debug.LogError("error on add: " + entity.Name);

                            throw;
                        }
                    }
                }

                //sync id-item dict
                m_idItemDict.Clear();

                // The dict is rebuilt from the collection itself instead of from the diff, so it
                // matches whatever Add and Remove actually kept.
                foreach (TEntity entity in this)
                {
                    m_idItemDict.Add(entity.Id, entity);
                }
            }
        }

        public bool Contains(Guid id)
        {
            // Updating first brings the dict up to the current structure version before the id is
            // checked.
            base.Update();

            return m_idItemDict.ContainsKey(id);
        }

        //---
        public void Reset()
        {
            Clear();
            m_idItemDict.Clear();
            // Zero forces a rebuild on the next update unless the structure version is itself
            // zero.
            m_cachedVersionNum = 0;
        }
    }
}
