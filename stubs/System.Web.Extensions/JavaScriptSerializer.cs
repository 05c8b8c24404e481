// Stand-in for System.Web.Script.Serialization.JavaScriptSerializer of the .NET Framework's
// System.Web.Extensions, which pwsh does not carry: only the members the parts call, handed on
// to Newtonsoft.Json.
using System.Reflection;
using Newtonsoft.Json;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Web.Script.Serialization
{
    public class JavaScriptSerializer
    {
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string input)
        {
            return JsonConvert.DeserializeObject<T>(input);
        }
    }
}
