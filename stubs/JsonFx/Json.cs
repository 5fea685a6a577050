// Stand-in for JsonFx: reading and writing JSON hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
