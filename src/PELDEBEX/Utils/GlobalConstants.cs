namespace PELDEBEX.Utils
{
    /// <summary>
    /// Names the QuickBooks Desktop agent expects.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// JSON key of the access id in the login body.
        /// </summary>
        public const string YearEndDataServiceIdPropertyName = "AccessId";

        /// <summary>
        /// Request header that carries the login token.
        /// </summary>
        public const string YearEndDataServiceSecurityTokenPropertyName = "SecurityToken";
    }
}
