/*
 * Makes a setting act as a logic component. The explicit ILogicComponent members forward to
 * protected virtuals that by default collect nothing and return false, so subclasses override only
 * the hooks they handle. The generic subclass exposes SettingObject as a concrete type.
 */
using Newtonsoft.Json;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.SettingSystem;

namespace Utility.GameSystem.LogicFramework
{
    /// <summary>
    /// Json.NET reads and writes every subclass through SettingConverter.
    /// </summary>
    [JsonConverter(typeof(SettingConverter))]
    public abstract class LogicSetting : Setting, ILogicComponent
    {
        void ILogicComponent.OnCollectComponents(OnCollectComponentContext context)
        {
            OnCollectComponents(context);
        }

        bool ILogicComponent.OnQuery(OnQueryContext context)
        {
            return OnQuery(context);
        }

        bool ILogicComponent.OnEvent(OnEventContext context)
        {
            return OnEvent(context);
        }

        bool ILogicComponent.OnAction(OnActionContext context)
        {
            return OnAction(context);
        }

        //---
        protected virtual void OnCollectComponents(OnCollectComponentContext context)
        {
        }

        protected virtual bool OnQuery(OnQueryContext context)
        {
            return false;
        }

        protected virtual bool OnEvent(OnEventContext context)
        {
            return false;
        }

        protected virtual bool OnAction(OnActionContext context)
        {
            return false;
        }
    }

    public class LogicSetting<TSettingObject> : LogicSetting
        where TSettingObject: ISettingObject
    {
        protected new TSettingObject SettingObject
        {
            get
            {
                // The cast throws if the base SettingObject is of another type.
                return (TSettingObject)base.SettingObject;
            }
        }
    }
}
