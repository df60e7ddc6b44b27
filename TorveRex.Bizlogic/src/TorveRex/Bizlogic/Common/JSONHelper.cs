/*
 * Thin static wrappers over Newtonsoft.Json's JsonConvert with default settings, for turning
 * objects into JSON text and JSON text into a given type.
 */
using Newtonsoft.Json;

namespace TorveRex.Bizlogic.Common
{
    public static class JSONHelper
    {
        public static string JsonSerializer(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DeserializeObject<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }
    }
}
