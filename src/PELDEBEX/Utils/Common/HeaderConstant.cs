namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Header names written by the sync services.
    /// </summary>
    public static class HeaderConstant
    {
        public const string SenderAccountIdString = ContextHeader.InfoFloUserId;
    }
}
