/*
 * Base for custom definers: subclasses override OnEnumsLoaded to work with a loaded
 * LogicCategorySettingObject, and the default does nothing.
 */
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public abstract class BaseCustomDefiner
    {
        /// <summary>
        /// 枚举加载完成，反射加载的字段也被创建
        /// </summary>
        /// <param name="category"></param>
        public virtual void OnEnumsLoaded(LogicCategorySettingObject category)
        {
        }
    }
}
