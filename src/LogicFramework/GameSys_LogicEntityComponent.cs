/*
 * Declares the contracts for logic entities: components receive collection, query, event and
 * action contexts, the last three returning a bool, and extensions may rewrite the data a named
 * component returns for a query.
 */
using Utility.DataStruct;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Utility.UpdaterSystem;

namespace Utility.GameSystem.LogicFramework
{
	public interface ILogicComponent
	{
		void OnCollectComponents(OnCollectComponentContext context);
		bool OnQuery(OnQueryContext context);
		bool OnEvent(OnEventContext context);
		bool OnAction(OnActionContext context);
	}

	public interface ILogicComponentExtension
	{
		Data ProcessQueryReturnData(OnQueryContext context, string component, Data raw);
	}

	public interface ILogicEntity : IGuid, ILogicComponent
	{
		string Name { get; }

		string CategoryKey {get;}
	}

	public interface ILogicEntityExtension
	{
        Data ProcessQueryReturnData(OnQueryContext context, string component, Data raw);
	}
}
