/*
 * Wraps a pooled LogicActionOperation in a fluent builder: each Set call changes the shared
 * operation and returns the struct, so calls chain up to a final Execute. Execute runs the
 * operation, takes its result task and hands the operation back through Despawn, so Execute is the
 * last call made on a wrapper. The struct holds only a reference, so every copy returned by the
 * setters points at the same operation, and Execute clears the reference only in the copy it runs
 * on.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;
using Utility.TaskSystem;
using Utility.GameSystem.LogicFramework.Internal;
using UnityEngine;

namespace Utility.GameSystem.LogicFramework
{
    public struct ActionContext
    {
        /// <summary>
        /// The private setter lets Execute null the reference once the operation has gone back to
        /// its pool.
        /// </summary>
        public LogicActionOperation ActionOperation { get; private set; }

        public ActionContext(LogicActionOperation actionOperation)
        {
            this.ActionOperation = actionOperation;
        }

        /// <summary>
        /// 给操作设定一个主操作。<br/>
        /// 主操作结束时会中断所有依赖于它的操作。<br/>
        /// 如果设置为 null，则该操作不受任何操作影响。<br/>
        /// 默认为调用该操作的最上层连锁操作。
        /// </summary>
        public ActionContext SetMaster(LogicOperation master)
        {
            ActionOperation.SetMasterOperation(master);
            return this;
        }

        /// <summary>
        /// 给操作设定额外的 tag 集合
        /// </summary>
        public ActionContext SetTags(IEnumerable<string> tags)
        {
            ActionOperation.SetTags(tags);
            return this;
        }

        /// <summary>
        /// 给操作设定参数
        /// </summary>
        public ActionContext SetParams(IEnumerable<Data> parameters)
        {
            // Parameters are handed over through ClearAndAdd; the other overloads take the same
            // route with their own argument shapes.
            ActionOperation.Parameters.ClearAndAdd(parameters);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(params Data[] parameters)
        {
            ActionOperation.Parameters.ClearAndAdd(parameters);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0)
        {
            // Calls with one to eight values bind to these fixed-arity overloads, because C#
            // prefers a normal-form match over the expanded params form, so no array is built at
            // the call site.
            ActionOperation.Parameters.ClearAndAdd(p0);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2, Data p3)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2, p3);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6);
            return this;
        }
        /// <inheritdoc cref="SetParams(IEnumerable{Data})"/>
        public ActionContext SetParams(Data p0, Data p1, Data p2, Data p3, Data p4, Data p5, Data p6, Data p7)
        {
            ActionOperation.Parameters.ClearAndAdd(p0, p1, p2, p3, p4, p5, p6, p7);
            return this;
        }

        /// <summary>
        /// 设置操作是否在当前主体实体上执行。<br/>
        /// 决定了哪些 Component 的 OnEvent、OnQuery、OnAction 会执行。
        /// </summary>
        /// <param name="isLocal">
        /// 如果为 true, 则当前主体实体上所有 Component 的 OnXXX 都会执行。<br/>
        /// 如果为 false，则当前主体实体上所有 Component 的 OnXXXNonLocal 都会执行。
        /// </param>
        public ActionContext SetIsLocal(bool isLocal)
        {
            ActionOperation.SetLocal(isLocal);
            return this;
        }

        /// <summary>
        /// 执行这个操作
        /// </summary>
        public Task Execute()
        {
            try
            {
                ActionOperation.TryExecute();
                // The task is taken before Despawn because Despawn hands the operation back to its
                // pool, after which this wrapper no longer reads it.
                var task = ActionOperation.GetResultTask();
                ActionOperation.Despawn();
                // Clearing the property keeps this copy from reaching the despawned operation; a
                // second Execute on it throws NullReferenceException inside the try, which is
                // logged and rethrown.
                ActionOperation = null;
                return task;
            }
            catch (Exception)
            {
                // Names the failing action, or "null" when the reference is already gone, and
                // rethrows with a bare throw so the original stack trace is kept.
                Debug.LogWarning("error while execute action: " + (ActionOperation?.Key ?? "null"));
                throw;
            }
        }
    }
}
