/*
 * Entry point for finding logic entities by Guid and for starting queries, events and actions on
 * them. Entity lookups go through LogicCenterInternal. The Query overloads all end in the one that
 * takes a LogicPropertyComponent, which resolves the property setting and spawns a
 * LogicQueryOperation. The Event and Action overloads build a full key from a category and a local
 * key, resolve the setting through LogicSettingCenter and spawn the matching operation. Each call
 * returns a context that the caller configures and then executes.
 */
using System;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.SettingSystem;

namespace Utility.GameSystem.LogicFramework
{
	public static class LogicCenter
	{
		#region GetEntity

		/// <summary>
		/// Cached by the Setting getter. A null result is not cached, so the next access asks
		/// SettingCenter again.
		/// </summary>
		private static LogicCenterSetting _setting;

		public static LogicCenterSetting Setting
		{
			get { return _setting??=SettingCenter.GetSetting<LogicCenterSetting>(false); }
		}

		public static ILogicEntity GetEntity(Guid id, bool throwException = false)
		{
			ILogicEntity entity = LogicCenterInternal.GetEntity(id);
			// A missing entity gives null unless throwException is true.
			if (entity == null && throwException)
				throw new Exception($"Cannot find entity: {id}");
			return entity;
		}

		public static T GetEntity<T>(Guid id, bool throwException = false) where T : ILogicEntity
		{
			// If the entity exists but is not a T, the cast throws InvalidCastException even when
			// throwException is false.
			return (T)GetEntity(id, throwException);
		}

		public static bool TryGetEntity(Guid id, out ILogicEntity entity)
		{
			entity = LogicCenterInternal.GetEntity(id);
			return entity != null;
		}

		public static bool TryGetEntity<T>(Guid id, out T entity) where T : ILogicEntity
		{
			// Uses the same direct cast, so an entity of another type throws instead of returning
			// false.
			entity = (T)LogicCenterInternal.GetEntity(id);
			return entity != null;
		}

		public static LogicCategorySetting GetEntityCategory(Guid id)
		{
			// Returns null when the entity is missing. Otherwise the category setting is looked up
			// by the entity's CategoryKey.
			if (TryGetEntity(id, out ILogicEntity item))
			{
				return LogicSettingCenter.GetCategorySetting(item.CategoryKey, false);
			}

			return null;
		}

		#endregion

		#region Query Event Action

		/// <summary>
		/// All other Query overloads end here. The property setting and the component key together
		/// define what the spawned operation reads.
		/// </summary>
		public static QueryContext Query(this ILogicEntity entity, LogicPropertyComponent propertyComponent)
		{
			LogicPropertySetting setting = propertyComponent.GetPropertySetting(true);
			return new QueryContext(
				LogicQueryOperation.Spawn(entity, setting, propertyComponent.ComponentKey));
		}

		public static QueryContext Query(this ILogicEntity entity, string propertyComponentFullKey)
		{
			LogicPropertyComponent component = new LogicPropertyComponent(propertyComponentFullKey);
			return entity.Query(component);
		}

		public static QueryContext Query(this ILogicEntity entity, string category, string property,
			string component = null)
		{
			LogicPropertyComponent c = new LogicPropertyComponent(category, property, component);
			return entity.Query(c);
		}

		public static QueryContext LocalQuery(this ILogicEntity entity, string property, string component = null)
		{
			// Same as the category overload, but the category is taken from the entity itself.
			LogicPropertyComponent c = new LogicPropertyComponent(entity.CategoryKey, property, component);
			return entity.Query(c);
		}

		public static EventContext Event(this ILogicEntity entity, string fullKey)
		{
			LogicEventSetting setting = LogicSettingCenter.GetEvent(fullKey, true);
			return new EventContext(LogicEventOperation.Spawn(entity, setting));
		}

		public static EventContext Event(this ILogicEntity entity, string category, string localKey)
		{
			// The category and local key are joined into the full key that
			// LogicSettingCenter.GetEvent expects.
			string fullKey = LogicUtility.Concat_Category_Behaviour(category, localKey);
			return entity.Event(fullKey);
		}

		public static EventContext LocalEvent(this ILogicEntity entity, string localKey)
		{
			string fullKey = LogicUtility.Concat_Category_Behaviour(entity.CategoryKey, localKey);
			return entity.Event(fullKey);
		}

		public static ActionContext Action(this ILogicEntity entity, string fullKey)
		{
			LogicActionSetting setting = LogicSettingCenter.GetAction(fullKey, true);
			return new ActionContext(LogicActionOperation.Spawn(entity, setting));
		}


		public static ActionContext Action(this ILogicEntity entity, string category, string localKey)
		{
			string fullKey = LogicUtility.Concat_Category_Behaviour(category, localKey);
			return entity.Action(fullKey);
		}

		public static ActionContext LocalAction(this ILogicEntity entity, string localKey)
		{
			string fullKey = LogicUtility.Concat_Category_Behaviour(entity.CategoryKey, localKey);
			return entity.Action(fullKey);
		}

		#endregion

		#region Other

		/// <summary>
		/// Compares only the CategoryKey strings; a and b may be different entities.
		/// </summary>
		public static bool IsSameCategory(this ILogicEntity a, ILogicEntity b)
		{
			return a.CategoryKey == b.CategoryKey;
		}

		public static bool IsCategory(this ILogicEntity a, string categoryKey)
		{
			return a.CategoryKey == categoryKey;
		}

		#endregion
	}
}
