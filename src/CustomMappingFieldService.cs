/*
 * Copies field values between an InfoFlo object and an external QuickBooks object, in either
 * direction, as a QuickBooksCustomerMapping directs. A translation reads each source field named
 * in the mapping into a table of "{key}" placeholders. It then builds one string per mapping entry
 * with RegexUtils.GetContrastString, splits it with RegexUtils.GetDataUsingRegex against the
 * target format, and writes each extracted value to the matching target field. Custom fields go
 * through the four delegates given at construction; other fields are read and written by property
 * name. Read, write and per-entry errors are logged rather than rethrown, so one bad field or
 * entry does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using Microsoft.Extensions.Logging;
using PELDEBEX.Utils.Common;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class CustomMappingFieldService : ICustomMappingFieldService
    {

        private static readonly ILogger _logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// These delegates are used only for FieldProperty entries with IsCustomField set; plain
        /// properties are handled by name without them.
        /// </summary>
        private readonly Func<object, FieldProperty, string> _getCustomFieldValueFromExternalObj;
        private readonly Func<object, FieldProperty, string> _getCustomFieldValueFromInfoFloObj;
        private readonly Action<object, FieldProperty, object> _setExternalCustomField;
        private readonly Action<object, FieldProperty, object> _setInfoFloCustomField;


        public CustomMappingFieldService(Func<object, FieldProperty, string> getCustomFieldValueFromInfoFloObj,
            Func<object, FieldProperty, string> getCustomFieldValueFromExternalObj,
            Action<object, FieldProperty, object> setInfoFloCustomField,
            Action<object, FieldProperty, object> setExternalCustomField)
        {
            _getCustomFieldValueFromExternalObj = getCustomFieldValueFromExternalObj;
            _getCustomFieldValueFromInfoFloObj = getCustomFieldValueFromInfoFloObj;
            _setExternalCustomField = setExternalCustomField;
            _setInfoFloCustomField = setInfoFloCustomField;
        }

        /// <summary>
        /// Returns the value as a string, or null when the property value is null or reading
        /// throws; the exception is logged with the object's type name and the field.
        /// </summary>
        private string GetValueInfoFloObj(object infoFloObj, FieldProperty fieldProperty)
        {
            try
            {
                string value;
                if (fieldProperty.IsCustomField)
                {
                    value = _getCustomFieldValueFromInfoFloObj(infoFloObj, fieldProperty);
                }
                else
                {
                    value = infoFloObj.GetValue(fieldProperty.FieldPropertyName)?.ToString();
                }

                return value;
            }
            catch (Exception e)
            {
                _logger.LogError(e, Resources.ErrorGetValueFromObj, infoFloObj?.GetType().Name, fieldProperty);
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetValueInfoFloObj for the external object and its custom-field delegate.
        /// </summary>
        private string GetValueExternalObj(object externalObj, FieldProperty fieldProperty)
        {
            try
            {
                string value;
                if (fieldProperty.IsCustomField)
                {
                    value = _getCustomFieldValueFromExternalObj(externalObj, fieldProperty);
                }
                else
                {
                    value = externalObj.GetValue(fieldProperty.FieldPropertyName)?.ToString();
                }

                return value;
            }
            catch (Exception e)
            {
                _logger.LogError(e, Resources.ErrorGetValueFromObj, externalObj?.GetType().Name, fieldProperty);
            }

            return null;
        }

        /// <summary>
        /// Writes by property name or through the custom-field delegate; a failure is logged and
        /// not rethrown, so the caller goes on to the next field.
        /// </summary>
        private void SetValueInfoFloObject(object infoFloObj, FieldProperty fieldProperty, object value)
        {
            try
            {
                if (fieldProperty.IsCustomField)
                {
                    _setInfoFloCustomField(infoFloObj, fieldProperty, value);
                }
                else
                {
                    infoFloObj.SetValue(fieldProperty.FieldPropertyName, value);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, Resources.ErrorSetValueToObj, infoFloObj?.GetType().Name, fieldProperty);
            }
        }

        /// <summary>
        /// Mirrors SetValueInfoFloObject for the external object and its custom-field delegate.
        /// </summary>
        private void SetValueExternalObject(object externalObj, FieldProperty fieldProperty, object value)
        {
            try
            {
                if (fieldProperty.IsCustomField)
                {
                    _setExternalCustomField(externalObj, fieldProperty, value);
                }
                else
                {
                    externalObj.SetValue(fieldProperty.FieldPropertyName, value);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, Resources.ErrorSetValueToObj, externalObj?.GetType().Name, fieldProperty);
            }
        }


        /// <inheritdoc />
        public void TranslateFromInfoFloToExternal(object infoFloObj, object externalObj,
            QuickBooksCustomerMapping customerMapping)
        {
            // Any null argument makes the call a no-op, leaving the target unchanged.
            if (infoFloObj == null)
            {
                return;
            }

            if (externalObj == null)
            {
                return;
            }

            if (customerMapping == null)
            {
                return;
            }

            // Keys take the placeholder form later passed to GetContrastString: mapping key "Name"
            // is stored as "{Name}".
            IDictionary<string, string> infoFloValueDictionary = new Dictionary<string, string>();

            foreach (var pair in customerMapping.InfoFloFieldPropertyDictionary)
            {
                string value = null;
                // A null FieldProperty stores null under its key, while a field whose value is
                // null is stored as an empty string. Values are HTML-encoded here and decoded
                // after extraction, so "a&b" enters the built string as "a&amp;b" and is written
                // back as "a&b".
                if (pair.Value != null)
                {
                    value = GetValueInfoFloObj(infoFloObj, pair.Value);
                    value = WebUtility.HtmlEncode(value ?? "");
                }

                infoFloValueDictionary["{" + pair.Key + "}"] = value;
            }

            // Each mapping entry has its own try block, so an entry that throws is logged with its
            // built string and format, and later entries still run.
            foreach (var pair in customerMapping.QuickBooksFieldMappingDictionary)
            {
                var originalString = RegexUtils.GetContrastString(pair.Value.InfoFloValues, infoFloValueDictionary);

                try
                {
                    var dataDictionary =
                        RegexUtils.GetDataUsingRegex(pair.Value.QuickBooksProperties, pair.Value.QuickBooksDataFormat,
                            originalString);

                    if (dataDictionary != null)
                    {
                        foreach (var kvp in dataDictionary)
                        {
                            // The first and last characters of each extracted key are stripped
                            // before lookup: "{Name}" has length 6, so Substring(1, 4) gives
                            // "Name". Keys with no matching target field are skipped. A key
                            // shorter than two characters throws, which ends this entry through
                            // the catch.
                            if (customerMapping.QuickBooksFieldPropertyDictionary.TryGetValue(
                                kvp.Key.Substring(1, kvp.Key.Length - 2),
                                out var fieldProperty))
                            {
                                string value = null;
                                // A null extracted value is written as null rather than decoded.
                                if (kvp.Value != null)
                                {
                                    value = WebUtility.HtmlDecode(kvp.Value);
                                }

                                SetValueExternalObject(externalObj, fieldProperty, value);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, Resources.ErrorTranslateFromToCustomer, originalString, pair.Value.QuickBooksDataFormat);
                }
            }
        }


        /// <inheritdoc />
        public void TranslateFromExternalToInfoFlo(object externalObj, object infoFloObj,
            QuickBooksCustomerMapping customerMapping)
        {
            // Same rules as the other direction with the two field dictionaries swapped. The same
            // QuickBooksFieldMappingDictionary drives both directions, here using its QuickBooks
            // values and InfoFlo format.
            if (infoFloObj == null)
            {
                return;
            }

            if (externalObj == null)
            {
                return;
            }

            if (customerMapping == null)
            {
                return;
            }

            IDictionary<string, string> quickBooksValueDictionary = new Dictionary<string, string>();

            foreach (var pair in customerMapping.QuickBooksFieldPropertyDictionary)
            {
                string value = null;
                if (pair.Value != null)
                {
                    value = GetValueExternalObj(externalObj, pair.Value);
                    value = WebUtility.HtmlEncode(value ?? "");
                }

                quickBooksValueDictionary["{" + pair.Key + "}"] = value;
            }

            foreach (var pair in customerMapping.QuickBooksFieldMappingDictionary)
            {
                var originalString = RegexUtils.GetContrastString(pair.Value.QuickBooksValues, quickBooksValueDictionary);

                try
                {
                    var dataDictionary =
                        RegexUtils.GetDataUsingRegex(pair.Value.InfoFloProperties, pair.Value.InfoFloDataFormat,
                            originalString);

                    if (dataDictionary != null)
                    {
                        foreach (var kvp in dataDictionary)
                        {
                            if (customerMapping.InfoFloFieldPropertyDictionary.TryGetValue(
                                kvp.Key.Substring(1, kvp.Key.Length - 2),
                                out var fieldProperty))
                            {
                                string value = null;
                                if (kvp.Value != null)
                                {
                                    value = WebUtility.HtmlDecode(kvp.Value);
                                }

                                SetValueInfoFloObject(infoFloObj, fieldProperty, value);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, Resources.ErrorTranslateFromToCustomer, originalString, pair.Value.InfoFloDataFormat);
                }
            }
        }
    }
}
