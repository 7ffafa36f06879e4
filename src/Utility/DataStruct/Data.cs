using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Utility.DataStruct
{
    /// <summary>
    /// One typed value of the logic: a number, a bool, a text, an enum value, a Guid or a Guid
    /// group. default(Data) is Null, the absence of a value.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Data
    {
        public enum Types
        {
            Null,
            Number,
            Int,
            Bool,
            Text,
            // Strings and setting keys are texts.
            Object = Text,
            Enum,
            Guid,
            GuidArray,
            GuidGroup = GuidArray,
        }

        [JsonProperty, SerializeField] private Types type;
        // The number, the bool as 0 or 1, or the code of an enum value.
        [JsonProperty, SerializeField] private double number;
        // The text, the Guid, or the enum's type name.
        [JsonProperty, SerializeField] private string text;
        [JsonProperty, SerializeField] private Guid[] guids;

        public static Data Null => default;

        public static Data DefaultGuid => Guid.Empty;

        public Types DataType => type;
        public bool IsNull => type == Types.Null;
        public bool HasValue => type != Types.Null;
        public bool IsString => type == Types.Text;

        #region New

        public static implicit operator Data(double value) => new Data { type = Types.Number, number = value };
        public static implicit operator Data(int value) => new Data { type = Types.Number, number = value };
        public static implicit operator Data(bool value) => new Data { type = Types.Bool, number = value ? 1 : 0 };
        public static implicit operator Data(string value) => value == null ? Null : new Data { type = Types.Text, text = value };
        public static implicit operator Data(Guid value) => new Data { type = Types.Guid, text = value.ToString() };
        public static implicit operator Data(Enum value) => New(value);

        public static Data New(Enum value)
        {
            if (value == null) return Null;
            return new Data
            {
                type = Types.Enum,
                number = Convert.ToInt64(value),
                text = value.GetType().AssemblyQualifiedName,
            };
        }

        /// <summary>
        /// The Guid group of the items' ids.
        /// </summary>
        public static Data New(IEnumerable<IGuid> group)
        {
            return new Data { type = Types.GuidArray, guids = group.Select(item => item.Id).ToArray() };
        }

        /// <summary>
        /// The Data of a plain value: null, a bool, a number, a text, an enum value or a Guid.
        /// </summary>
        public static Data Parse(object value)
        {
            switch (value)
            {
                case null: return Null;
                case Data data: return data;
                case bool b: return b;
                case string s: return s;
                case Enum e: return New(e);
                case Guid g: return g;
                case IConvertible _: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default: throw new ArgumentException($"Cannot parse {value.GetType()} into Data");
            }
        }

        #endregion

        #region As

        public double AsDouble(double defaultValue = 0)
        {
            switch (type)
            {
                case Types.Number:
                case Types.Int:
                case Types.Bool:
                case Types.Enum:
                    return number;
                case Types.Text:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
                default:
                    return defaultValue;
            }
        }

        public float AsFloat(float defaultValue = 0) => (float)AsDouble(defaultValue);

        public int AsInt(int defaultValue = 0) => (int)Math.Round(AsDouble(defaultValue));

        public bool AsBool(bool defaultValue = false)
        {
            switch (type)
            {
                case Types.Null: return defaultValue;
                case Types.Text: return bool.TryParse(text, out var value) ? value : defaultValue;
                default: return AsDouble() != 0;
            }
        }

        public string AsString() => type == Types.Text ? text : IsNull ? null : ToString();

        public int AsEnumCode() => (int)AsDouble();

        // The same enum type with another code.
        internal Data WithEnumCode(long code) => new Data { type = Types.Enum, number = code, text = text };

        public TEnum AsEnum<TEnum>() where TEnum : struct, Enum
        {
            return (TEnum)Enum.ToObject(typeof(TEnum), (long)AsDouble());
        }

        /// <summary>
        /// The Guid of a Guid, or of a text that holds one; Guid.Empty otherwise.
        /// </summary>
        public Guid AsGuid()
        {
            if (type == Types.GuidArray) return guids != null && guids.Length > 0 ? guids[0] : Guid.Empty;
            return (type == Types.Guid || type == Types.Text) && Guid.TryParse(text, out var id) ? id : Guid.Empty;
        }

        /// <summary>
        /// Adds the Guids of a group, or the one Guid, to the collection.
        /// </summary>
        public void AsGuidArray(ICollection<Guid> collection)
        {
            if (type == Types.GuidArray)
            {
                collection.AddRangeOrNull(guids);
            }
            else if (HasValue)
            {
                collection.Add(AsGuid());
            }
        }

        #endregion

        #region Operators

        public static bool operator <(Data a, Data b) => a.AsDouble() < b.AsDouble();
        public static bool operator >(Data a, Data b) => a.AsDouble() > b.AsDouble();
        public static Data operator -(Data a, Data b) => a.AsDouble() - b.AsDouble();
        public static Data operator *(Data a, Data b) => a.AsDouble() * b.AsDouble();

        /// <summary>
        /// The value kept within the bounds; a Null bound leaves that side open, and a Null value
        /// stays Null.
        /// </summary>
        public static Data Clamp(Data value, Data min, Data max)
        {
            if (value.IsNull) return value;
            if (min.HasValue && value < min) return min;
            if (max.HasValue && value > max) return max;
            return value;
        }

        #endregion

        public override string ToString()
        {
            switch (type)
            {
                case Types.Null: return "Null";
                case Types.Bool: return (number != 0).ToString();
                case Types.Text:
                case Types.Guid: return text;
                case Types.Enum:
                    var enumType = Type.GetType(text);
                    return enumType != null ? Enum.ToObject(enumType, (long)number).ToString() : number.ToString(CultureInfo.InvariantCulture);
                case Types.GuidArray: return "[" + string.Join(", ", guids ?? new Guid[0]) + "]";
                default: return number.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// How a setting makes a number whole: not at all, to the nearest, down or up.
        /// </summary>
        public enum RoundingType
        {
            NotRounding,
            Round,
            Floor,
            Ceil,
        }
    }
}
