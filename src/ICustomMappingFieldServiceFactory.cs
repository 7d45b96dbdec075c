using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Builds a mapping service around the custom field callbacks of one conversion.
    /// </summary>
    public interface ICustomMappingFieldServiceFactory
    {
        ICustomMappingFieldService CreateCustomMappingFieldService(
            Func<object, FieldProperty, string> getCustomFieldValueFromInfoFloObj,
            Func<object, FieldProperty, string> getCustomFieldValueFromExternalObj,
            Action<object, FieldProperty, object> setInfoFloCustomField,
            Action<object, FieldProperty, object> setExternalCustomField);
    }
}
