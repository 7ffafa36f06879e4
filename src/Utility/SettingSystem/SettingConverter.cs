using System;
using Newtonsoft.Json;

namespace Utility.SettingSystem
{
    /// <summary>
    /// Writes a setting as its key and reads it back from SettingCenter; an unknown key reads as
    /// null.
    /// </summary>
    public class SettingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Setting).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((Setting)value).Key);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.Value is string key ? SettingCenter.GetSetting(objectType, key, false) : null;
        }
    }
}
