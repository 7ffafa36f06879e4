using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Internal
{
    /// <summary>
    /// 组件运算代理方法
    /// </summary>
    /// <param name="queryOperation">查询操作</param>
    /// <returns>返回查询结果</returns>
    /// <remarks>方法不允许修改原始值对象（在其中进行copy并返回）</remarks>
    public delegate Data ComponentCombiner(LogicQueryOperation queryOperation);
}
