using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace PELDEBEX.ServerCluster.Extension
{
    /// <summary>
    /// Custom-field values by field name. A field with no value reads as null, and a choice list
    /// that comes back from the store as JSON reads as a list of strings.
    /// </summary>
    [Serializable]
    public class ExtensionValues : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get
            {
                if (!TryGetValue(key, out object value))
                {
                    return null;
                }
                return value is JArray list ? list.ToObject<List<string>>() : value;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
