using Newtonsoft.Json;

namespace Utility.Json
{
    /// <summary>
    /// The shared JSON serializer. Type names are written where the declared type does not fix
    /// the value's type, so object values and abstract roots read back as what they were.
    /// </summary>
    public static class JsonUtility
    {
        public static JsonSerializer Serializer { get; private set; }

        public static void Init()
        {
            Serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.Indented,
            });
        }
    }
}
