/*
 * Wraps Newtonsoft serialization with default settings; a null value gives "null".
 */
using Newtonsoft.Json;

namespace QuaviNia.XTime.Helper;

public static class JsonHelper
{
    public static string SerializeObject(object value) => JsonConvert.SerializeObject(value);
}
