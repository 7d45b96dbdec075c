/*
 * Creates a new CustomMappingFieldService on each call and passes the four custom-field delegates
 * straight through. They keep the constructor's order: the two getters first, then the InfoFlo
 * setter, then the external setter.
 */
using System;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class CustomMappingFieldServiceFactory : ICustomMappingFieldServiceFactory
    {
        /// <inheritdoc />
        public ICustomMappingFieldService CreateCustomMappingFieldService(
            Func<object, FieldProperty, string> getCustomFieldValueFromInfoFloObj,
            Func<object, FieldProperty, string> getCustomFieldValueFromExternalObj,
            Action<object, FieldProperty, object> setInfoFloCustomField,
            Action<object, FieldProperty, object> setExternalCustomField)
        {
            return new CustomMappingFieldService(getCustomFieldValueFromInfoFloObj, getCustomFieldValueFromExternalObj,
                setInfoFloCustomField, setExternalCustomField);
        }
    }
}
