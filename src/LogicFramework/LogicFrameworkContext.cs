/*
 * QueryContext and EventContext are fluent wrappers around one spawned operation. Each setter
 * forwards to that operation and returns this, so calls can be chained. Because the structs only
 * hold a reference, every returned copy configures the same operation. Execute runs the operation,
 * takes its result, despawns it and clears the reference on the copy it was called on. A chain
 * must therefore be fully configured before it is executed, and executed only once.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;
using Utility.FilterSystem;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.TaskSystem;

namespace Utility.GameSystem.LogicFramework
{
	public struct QueryContext
	{
		/// <summary>
		/// Set to null after a successful Execute. Other copies of this struct still hold the
		/// despawned operation.
		/// </summary>
		public LogicQueryOperation QueryOperation { get; private set; }

		public QueryContext(LogicQueryOperation queryOperation)
		{
			QueryOperation = queryOperation;
		}

		public QueryContext SetMaster(LogicOperation master)
		{
			QueryOperation.SetMasterOperation(master);
			return this;
		}

		public QueryContext SetTags(IEnumerable<string> tags)
		{
			QueryOperation.SetTags(tags);
			return this;
		}

		/// <summary>
		/// Filters at two levels: this overload tests the relation setting alone, the next one
		/// tests each relation paired with an entity it reaches.
		/// </summary>
		public QueryContext AddFilter(IFilter<LogicRelationSetting> filter)
		{
			QueryOperation.AddRelationFilter(filter);
			return this;
		}

		public QueryContext AddFilter(IFilter<(LogicRelationSetting, ILogicEntity)> filter)
		{
			QueryOperation.AddEntityFilter(filter);
			return this;
		}

		/// <summary>
		/// The delegate is wrapped by DelegateFilter.Spawn, so it goes through the same
		/// AddRelationFilter path as a hand-written filter.
		/// </summary>
		public QueryContext AddFilter(Func<LogicRelationSetting, bool> filterFunc)
		{
			DelegateFilter<LogicRelationSetting> f = DelegateFilter<LogicRelationSetting>.Spawn(filterFunc);
			return AddFilter(f);
		}

		public QueryContext AddFilter(Func<(LogicRelationSetting, ILogicEntity), bool> filterFunc)
		{
			DelegateFilter<(LogicRelationSetting, ILogicEntity)> f =
				DelegateFilter<(LogicRelationSetting, ILogicEntity)>.Spawn(filterFunc);
			return AddFilter(f);
		}

		/// <summary>
		/// Every SetParams overload clears earlier parameters first. Calling SetParams(a) and then
		/// SetParams(b) leaves only b. The fixed-arity overloads, up to eight values, pass the
		/// values straight to ClearAndAdd without building a params array.
		/// </summary>
		public QueryContext SetParams(IEnumerable<Data> parameters)
		{
			QueryOperation.Parameters.ClearAndAdd(parameters);
			return this;
		}

		public QueryContext SetParams(params Data[] parameters)
		{
			QueryOperation.Parameters.ClearAndAdd(parameters);
			return this;
		}

		public QueryContext SetParams(Data p0)
		{
			QueryOperation.Parameters.ClearAndAdd(p0);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2, Data p3)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2, p3);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6);
			return this;
		}

		public QueryContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6, Data p7)
		{
			QueryOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6, p7);
			return this;
		}

		public QueryContext SetIsLocal(bool isLocal)
		{
			QueryOperation.SetLocal(isLocal);
			return this;
		}

		/// <summary>
		/// Passing false skips the setting's default targets, so only the extra targets added below
		/// are used.
		/// </summary>
		public QueryContext UseDefaultTargets(bool useDefault)
		{
			QueryOperation.SetUseDefaultTargets(useDefault);
			return this;
		}

		public QueryContext AddExtraTarget(LogicRelationSetting relation)
		{
			QueryOperation.AddExtraTargetRelations(relation);
			return this;
		}

		/// <summary>
		/// The relation key is looked up in the invoker entity's category.
		/// </summary>
		public QueryContext AddExtraTarget(string localRelationKey)
		{
			LogicRelationSetting r = LogicSettingCenter.GetRelation(
				QueryOperation.InvokerEntity.CategoryKey, localRelationKey, false);
			return AddExtraTarget(r);
		}

		public QueryContext AddExtraTarget_Backward(string categoryKey, string localRelationKey)
		{
			// Takes the Backward side of a relation looked up in the given category, not the
			// invoker's.
			LogicRelationSetting r = LogicSettingCenter.GetRelation(categoryKey, localRelationKey, false).Backward;
			return AddExtraTarget(r);
		}

		public Data Execute()
		{
			try
			{
				// The result is read before Despawn, because the operation is released right
				// after.
				QueryOperation.TryExecute();
				Data result = QueryOperation.GetData();
				QueryOperation.Despawn();
				QueryOperation = null;
				return result;
			}
			catch (Exception)
			{
				// Logs the property key, then rethrows the original exception with its stack
				// trace. The null-conditional covers a context whose operation has already been
				// cleared.
				UnityEngine.Debug.LogWarning("error while execute query: " + (QueryOperation?.PropertyComponent.GetFullKey() ?? "null"));
				throw;
			}
		}

		/// <summary>
		/// Each ExecuteAs helper runs Execute once and converts the returned Data, so it also
		/// consumes the operation.
		/// </summary>
		public int ExecuteAsInt()
		{
			return Execute().AsInt();
		}

		public float ExecuteAsFloat()
		{
			return Execute().AsFloat();
		}

		public bool ExecuteAsBool()
		{
			return Execute().AsBool();
		}

		public double ExecuteAsDouble()
		{
			return Execute().AsDouble();
		}

		public TEnum ExecuteAsEnum<TEnum>() where TEnum : struct, Enum
		{
			Data d = Execute();
			return d.AsEnum<TEnum>();
		}
	}

	/// <summary>
	/// Mirrors QueryContext step for step. The difference is that Execute returns the Task produced
	/// by the event operation rather than a Data value.
	/// </summary>
	public struct EventContext
	{
		public LogicEventOperation EventOperation { get; private set; }

		public EventContext(LogicEventOperation operation)
		{
			EventOperation = operation;
		}

		public EventContext SetMaster(LogicOperation master)
		{
			EventOperation.SetMasterOperation(master);
			return this;
		}

		public EventContext SetTags(IEnumerable<string> tags)
		{
			EventOperation.SetTags(tags);
			return this;
		}

		public EventContext AddFilter(IFilter<LogicRelationSetting> filter)
		{
			EventOperation.AddRelationFilter(filter);
			return this;
		}

		public EventContext AddFilter(IFilter<(LogicRelationSetting, ILogicEntity)> filter)
		{
			EventOperation.AddEntityFilter(filter);
			return this;
		}

		public EventContext AddFilter(Func<LogicRelationSetting, bool> filterFunc)
		{
			DelegateFilter<LogicRelationSetting> f = DelegateFilter<LogicRelationSetting>.Spawn(filterFunc);
			return AddFilter(f);
		}

		public EventContext AddFilter(Func<(LogicRelationSetting, ILogicEntity), bool> filterFunc)
		{
			DelegateFilter<(LogicRelationSetting, ILogicEntity)> f =
				DelegateFilter<(LogicRelationSetting, ILogicEntity)>.Spawn(filterFunc);
			return AddFilter(f);
		}

		public EventContext SetParams(IEnumerable<Data> parameters)
		{
			EventOperation.Parameters.ClearAndAdd(parameters);
			return this;
		}

		public EventContext SetParams(params Data[] parameters)
		{
			EventOperation.Parameters.ClearAndAdd(parameters);
			return this;
		}

		public EventContext SetParams(Data p0)
		{
			EventOperation.Parameters.ClearAndAdd(p0);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2, Data p3)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2, p3);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6);
			return this;
		}

		public EventContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6, Data p7)
		{
			EventOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6, p7);
			return this;
		}

		public EventContext SetIsLocal(bool isLocal)
		{
			EventOperation.SetLocal(isLocal);
			return this;
		}

		public EventContext UseDefaultTargets(bool useDefault)
		{
			EventOperation.SetUseDefaultTargets(useDefault);
			return this;
		}

		public EventContext AddExtraTarget(LogicRelationSetting relation)
		{
			EventOperation.AddExtraTargetRelations(relation);
			return this;
		}

		public EventContext AddExtraTarget(string localRelationKey)
		{
			LogicRelationSetting r = LogicSettingCenter.GetRelation(
				EventOperation.InvokerEntity.CategoryKey, localRelationKey, false);
			return AddExtraTarget(r);
		}

		public EventContext AddExtraTarget_Backward(string categoryKey, string localRelationKey)
		{
			LogicRelationSetting r = LogicSettingCenter.GetRelation(categoryKey, localRelationKey, false).Backward;
			return AddExtraTarget(r);
		}

		/// <summary>
		/// The Task is taken from the operation before Despawn, so the caller can keep waiting on
		/// it after the operation is released.
		/// </summary>
		public Task Execute()
		{
			try
			{
				EventOperation.TryExecute();
				Task task = EventOperation.GetResultTask();
				EventOperation.Despawn();
				EventOperation = null;
				return task;
			}
			catch (Exception)
			{
				// Logs the event key, then rethrows the same exception.
				UnityEngine.Debug.LogWarning("error while execute event: " + (EventOperation?.Key ?? "null"));
				throw;
			}
		}
	}
}
