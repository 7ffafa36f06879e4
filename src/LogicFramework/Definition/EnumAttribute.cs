/*
 * Property attributes for enum, flag-enum, bool, text, guid and guid-group fields. Each
 * constructor passes a display name and a model name string to PropertyAttribute and sets
 * BaseValue; the two enum kinds also pass the enum type. Enum and EnumFlag check and convert their
 * base value in the same way and differ only in model name.
 */
using System;
using Utility.DataStruct;

namespace Utility.GameSystem.LogicFramework.Definition
{
    public class EnumAttribute : PropertyAttribute
    {
        public EnumAttribute(string showName, Type enumType, object baseValue = null) :
            base(showName, "Enum", enumType)
        {
            if (!enumType.IsEnum) throw new Exception($"{enumType} is not enum type");
            // A base value already of the enum type is kept as it is. Anything else, with null
            // read as 0, goes through Enum.ToObject, so baseValue 2 becomes the member whose value
            // is 2. A non-integral value such as a string throws.
            if (baseValue?.GetType() == enumType)
                BaseValue = (Enum)baseValue;
            else BaseValue = Data.New((Enum)Enum.ToObject(enumType, baseValue ?? 0));
        }
    }

    public class EnumFlagAttribute : PropertyAttribute
    {
        public EnumFlagAttribute(string showName, Type enumType, object baseValue = null) :
            base(showName, "EnumFlag", enumType)
        {
            if (!enumType.IsEnum) throw new Exception($"{enumType} is not enum type");
            if (baseValue?.GetType() == enumType)
                BaseValue = (Enum)baseValue;
            else BaseValue = Data.New((Enum)Enum.ToObject(enumType, baseValue ?? 0));
        }
    }

    public class BoolAttribute : PropertyAttribute
    {
        public BoolAttribute(string showName, bool defaultValue = false) : base(showName, "Bool")
        {
            // PreferTrue is the inverse of the default: a false default marks true as preferred,
            // and a true default marks false as preferred.
            PreferTrue = !defaultValue;
            BaseValue = defaultValue;
        }
    }

    public class TextAttribute : PropertyAttribute
    {
        public TextAttribute(string showName, string baseValue = "") : base(showName, "Text")
        {
            BaseValue = baseValue;
        }
    }

    public class GuidAttribute : PropertyAttribute
    {
        public GuidAttribute(string showName) : base(showName, "Guid")
        {
            BaseValue = Data.DefaultGuid;
        }
    }

    public class GuidGroupAttribute : PropertyAttribute
    {
        public GuidGroupAttribute(string showName) : base(showName, "GuidGroup")
        {
            // Leaves BaseValue at default(Data), unlike GuidAttribute, which sets
            // Data.DefaultGuid.
            BaseValue = default;
        }
    }
}
