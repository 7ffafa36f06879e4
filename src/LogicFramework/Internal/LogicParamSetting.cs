/*
 * Read-only runtime view of one parameter: every property forwards to its LogicParamSettingObject,
 * and GetTaggedShowName adds a type mark in front of the show name.
 */
using System;

using Utility.DataStruct;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     参数设定
    public class LogicParamSetting : Setting<LogicParamSettingObject>
    {
        //
        // Summary:
        //     参数数据类型
        public Data.Types ParamDataType => SettingObject.paramDataType;
        //
        // Summary:
        //     实际类型
        public Type UnderLyingType => SettingObject.underLyingType;

        //
        // Summary:
        //     默认值
        public Data DefaultValue => SettingObject.defaultValue;

        //
        // Summary:
        //     参数类型
        public ParamAttribute.ParamType ParamType => SettingObject.paramType;

        public string GetTaggedShowName()
        {
            string tag = "";
            // Only four data types get a tag. Object covers both string and setting parameters,
            // and any other type, such as Enum or GuidArray, leaves the name unchanged. For
            // example, a Bool parameter named Speed shows as [B]Speed.
            switch (ParamDataType)
            {
                case Data.Types.Number:
                    tag = "[N]";
                    break;
                case Data.Types.Bool:
                    tag = "[B]";
                    break;
                case Data.Types.Object:
                    tag = "[S]";
                    break;
                case Data.Types.Guid:
                    tag = "[I]";
                    break;
                default:
                    break;
            }
            return tag + ShowName;
        }
    }
}
