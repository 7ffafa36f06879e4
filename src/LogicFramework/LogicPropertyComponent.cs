/*
 * Pairs a property key with a component key as one value. Unity serialization and Json.NET both
 * see only the two private fields, since the Json object is opt-in and the fields are the only
 * members marked. The full key joins the two as "property@component", settings are looked up in
 * LogicSettingCenter, and equality compares both keys.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Utility.GameSystem.LogicFramework.Internal;

namespace Utility.GameSystem.LogicFramework
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct LogicPropertyComponent : IEquatable<LogicPropertyComponent>
    {
        [JsonProperty, SerializeField]
        private string propertyKey;

        [JsonProperty, SerializeField]
        private string componentKey;

        public string PropertyKey
        {
            get
            {
                return propertyKey;
            }
        }

        public string ComponentKey
        {
            get
            {
                return componentKey;
            }
        }

        //---
        public LogicPropertyComponent(LogicPropertySetting property, LogicPropertyComponentSetting component)
        {
            // The keys are read from the settings, so these two arguments must not be null.
            propertyKey = property.Key;
            componentKey = component.Key;
        }

        public LogicPropertyComponent(string fullPropertyKey, string component)
        {
            propertyKey = fullPropertyKey;
            // A null component means "Result": new LogicPropertyComponent("Cat::Hp") has the full
            // key "Cat::Hp@Result".
            componentKey = component ?? "Result";
        }

        public LogicPropertyComponent(string fullKey) : this(fullKey, null)
        {
        }

        /// <summary>
        /// Category "Cat", localKey "Hp" and a null component give propertyKey "Cat::Hp" and
        /// componentKey "Result".
        /// </summary>
        public LogicPropertyComponent(string category, string localKey, string component) : this(LogicUtility.Concat_Category_Behaviour(category, localKey), component)
        {
        }

        //---
        public string GetFullKey()
        {
            return LogicUtility.Concat_CategoryProperty_Component(propertyKey, componentKey);
        }

        public LogicPropertySetting GetPropertySetting(bool assertExist = false)
        {
            return LogicSettingCenter.GetProperty(PropertyKey, assertExist);
        }

        public LogicPropertyComponentSetting GetComponentSetting(bool assertExist = false)
        {
            return LogicSettingCenter.GetPropertyComponent(PropertyKey, ComponentKey, assertExist);
        }

        /// <summary>
        /// Passes false for assertExist, so a missing component yields false here.
        /// </summary>
        public bool Exist()
        {
            return LogicSettingCenter.GetPropertyComponent(PropertyKey, ComponentKey, false) != null;
        }

        //---
        public static bool operator ==(LogicPropertyComponent left, LogicPropertyComponent right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(LogicPropertyComponent left, LogicPropertyComponent right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return GetFullKey();
        }

        public string ToString(bool useShowName)
        {
            if (useShowName)
            {
                // Both lookups pass true for assertExist; the result looks like "Health/Current",
                // built from the two show names.
                return GetPropertySetting(true).ShowName + "/" + GetComponentSetting(true).ShowName;
            }

            return ToString();
        }

        public bool Equals(LogicPropertyComponent other)
        {
            // Uses string ==, an ordinal compare, so two default values with both keys null are
            // equal.
            return propertyKey == other.propertyKey && componentKey == other.componentKey;
        }

        public override bool Equals(object obj)
        {
            if (obj is LogicPropertyComponent)
            {
                var other = (LogicPropertyComponent)obj;
                return Equals(other);
            }

            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the two hashes with the factor 397, with null keys counting as 0;
                // unchecked lets the product wrap on overflow.
                return ((propertyKey != null ? propertyKey.GetHashCode() : 0)*397) ^ (componentKey != null ? componentKey.GetHashCode() : 0);
            }
        }
    }
}
