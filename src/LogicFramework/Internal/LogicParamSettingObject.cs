/*
 * Describes one parameter of a field: the data type used to store it, the CLR type behind it, a
 * default value and a ParamAttribute kind. Factory methods build objects preset for each supported
 * kind. The object is then handed to LogicFieldSettingObject.AddParamSettingObject, which calls
 * SetIndex to give a parameter not named by hand a positional name.
 */
using System;

using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     参数设定数据对象
    public class LogicParamSettingObject : SettingObject<LogicParamSetting>
    {
        //
        // Summary:
        //     实际类型
        public Type underLyingType;

        //
        // Summary:
        //     参数数据类型
        public Data.Types paramDataType = Data.Types.Number;
        //
        // Summary:
        //     默认数据值
        public Data defaultValue = Data.Null;
        //
        // Summary:
        //     参数类型
        public ParamAttribute.ParamType paramType;

        //
        // Summary:
        //     创建数值类型参数数据
        public static LogicParamSettingObject NewNumber()
        {
            // Numbers are stored as Data.Types.Number with decimal as the CLR type; every factory
            // here leaves paramType at its default.
            return new LogicParamSettingObject() { paramDataType = Data.Types.Number, underLyingType = typeof(decimal) };
        }
        //
        // Summary:
        //     创建布尔类型参数数据
        public static LogicParamSettingObject NewBool()
        {
            return new LogicParamSettingObject() { paramDataType = Data.Types.Bool, underLyingType = typeof(bool) };
        }
        //
        // Summary:
        //     创建字符串类型参数数据
        public static LogicParamSettingObject NewString()
        {
            // String and setting parameters share Data.Types.Object, so only underLyingType tells
            // them apart.
            return new LogicParamSettingObject() { paramDataType = Data.Types.Object, underLyingType = typeof(string) };
        }
        //
        // Summary:
        //     创建枚举类型参数数据
        public static LogicParamSettingObject NewEnum(Type enumType)
        {
            // Rejects non-enum types with an exception; a null enumType fails on the IsEnum access
            // instead.
            if(!enumType.IsEnum)
                throw new Exception($"{enumType} is not enum");
            return new LogicParamSettingObject() { paramDataType = Data.Types.Enum, underLyingType = enumType };
        }
        //
        // Summary:
        //     创建设定类型参数数据
        public static LogicParamSettingObject NewSetting(Type settingType)
        {
            // Null is accepted and leaves underLyingType null. A non-null type must derive from
            // Setting, and Setting itself is rejected because IsSubclassOf excludes the type
            // itself.
            if(settingType != null && !settingType.IsSubclassOf(typeof(Setting)))
                throw new Exception($"{settingType} is not Setting");
            return new LogicParamSettingObject() { paramDataType = Data.Types.Object, underLyingType = settingType };
        }
        //
        // Summary:
        //     创建GUID类型参数数据
        public static LogicParamSettingObject NewGuid()
        {
            return new LogicParamSettingObject() { paramDataType = Data.Types.Guid, underLyingType = typeof(Guid) };
        }
        //
        // Summary:
        //     创建GUID数组类型数据
        public static LogicParamSettingObject NewGuidArray()
        {
            return new LogicParamSettingObject() { paramDataType = Data.Types.GuidArray, underLyingType = typeof(Guid[]) };
        }

        //
        // Summary:
        //     获取自动创建的设定参数键
        private static string GetAutoKey(int index)
        {
            // Produces Param_ followed by the index, so 3 gives Param_3.
            return string.Format("Param_{0}", index);
        }
        //
        // Summary:
        //     设置索引
        public void SetIndex(int index)
        {
            // A parameter whose show name is still its key, not named by hand, is named after its
            // index, for example index 2 gives "参数_2".
            if(ShowName == Key)
            {
                ShowName = string.Format("参数_{0}", index);
            }
        }
    }
}
