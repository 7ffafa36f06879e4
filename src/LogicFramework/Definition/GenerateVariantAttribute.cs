/*
 * Field attribute that records whether the original field is kept and which variant keys to
 * generate. It only stores these two values.
 */
using System;

namespace Utility.GameSystem.LogicFramework.Definition
{
    /// <summary>
    /// 标记一个字段经过反射加载后会创建几个变体
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GenerateVariantAttribute : Attribute
    {
        public string[] VariantKeys { get; }
        public bool GenerateOriginal { get; }

        public GenerateVariantAttribute(bool generateOriginal, params string[] variantKeys)
        {
            GenerateOriginal = generateOriginal;
            // With no keys given, params yields an empty array; only an explicit null gives null.
            VariantKeys = variantKeys;
        }
    }
}
