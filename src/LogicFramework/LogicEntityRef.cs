/*
 * Lazily caches the single entity tied to an owner through a non-group relation. Each read of
 * Entity compares the cached version number with the central structure version and looks the
 * entity up again only when they differ. Init must run before the first read.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    public class LogicEntityRef<TEntity> : ILogicEntityRef, IReset
        where TEntity : ILogicEntity
    {
        private TEntity m_cachedEntity;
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

            // Group relations belong to LogicEntityGroupRef; this type throws for them.
            if (relation.IsGroup)
            {
                throw new Exception("Relation is group: " + relation.Key);
            }

            Relation = relation;
        }

        //---

        public TEntity Entity
        {
            get
            {
                Update();

                return m_cachedEntity;
            }
        }

        private void Update()
        {
            if (m_cachedVersionNum != LogicCenterInternal.StructureVersionNumber)
            {
                m_cachedVersionNum = LogicCenterInternal.StructureVersionNumber;
                // The looked-up entity is cast to TEntity, so an entity of another type throws
                // here.
                m_cachedEntity = (TEntity)LogicCenterInternal.GetEntity(Owner.Id, Relation);
            }
        }

        //---
        public void Reset()
        {
            m_cachedEntity = default(TEntity);
            // Zero makes the next read of Entity look the entity up again unless the structure
            // version is itself zero.
            m_cachedVersionNum = 0;
        }
    }
}
