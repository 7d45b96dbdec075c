/*
 * Each property returns a fixed message template whose braced names, such as {Type} and {Field},
 * are named placeholders rather than positional format slots.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Log messages (message templates).
    /// </summary>
    public static class Resources
    {
        public static string ErrorGetValueFromObj => "Could not read a field of {Type}: {Field}";

        public static string ErrorSetValueToObj => "Could not write a field of {Type}: {Field}";

        public static string ErrorTranslateFromToCustomer => "Could not translate '{Text}' with format '{Format}'";

        public static string YouDontHavePermissionToCreateFolder => "Could not read the file; check the folder permissions";
    }
}
