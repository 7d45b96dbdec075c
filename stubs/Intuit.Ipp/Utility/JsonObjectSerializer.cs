// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
using Newtonsoft.Json;

namespace Intuit.Ipp.Utility
{
    /// <summary>
    /// Writes and reads entities as JSON. The runtime type of an object-typed member (a line's detail) is kept
    /// as "$type" with its short Intuit.Ipp.Data name; numbers in object members come back as decimal.
    /// A value whose ...Specified flag is false is left out, and a value read sets its flag.
    /// </summary>
    public class JsonObjectSerializer
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new DataTypeBinder(),
            FloatParseHandling = FloatParseHandling.Decimal,
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind
        };

        public string Serialize(object entity)
        {
            return JsonConvert.SerializeObject(entity, Settings);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }
    }
}
