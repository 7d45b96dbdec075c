// Stand-in for Intuit's QuickBooks Online .NET SDK (Intuit.Ipp): only the members the sync code uses.
using System;
using Intuit.Ipp.Data;
using Newtonsoft.Json.Serialization;

namespace Intuit.Ipp.Utility
{
    /// <summary>
    /// Names types in JSON by their short name, and accepts only types of Intuit.Ipp.Data.
    /// </summary>
    internal sealed class DataTypeBinder : ISerializationBinder
    {
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.Name;
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            return typeof(IEntity).Assembly.GetType(typeof(IEntity).Namespace + "." + typeName, true);
        }
    }
}
