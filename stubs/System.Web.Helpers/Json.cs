// Stands in for System.Web.Helpers.Json of the web-pages package (not restorable here):
// Decode parses JSON text with Newtonsoft.Json; the result is dynamic and indexes by name.
using Newtonsoft.Json.Linq;

namespace System.Web.Helpers
{
    public static class Json
    {
        public static dynamic Decode(string value)
        {
            return JToken.Parse(value);
        }
    }
}
