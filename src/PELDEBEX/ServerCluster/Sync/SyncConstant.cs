namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Labels the sync gives to, and looks for on, phone numbers, addresses, e-mails and custom fields.
    /// </summary>
    public static class SyncConstant
    {
        /// <summary>
        /// The labels, and the words a label is searched for when none matches exactly.
        /// </summary>
        public static class PhoneType
        {
            public const string BusinessLabel = "Business";
            public const string HomeLabel = "Home";
            public const string FaxLabel = "Fax";
            public const string MobileLabel = "Mobile";
            public const string Phone = "Phone";
            public const string AltPhone = "Alt";
            public const string Fax = "Fax";
            public const string MobilePhone = "Mobile";
            public const string CellPhone = "Cell";
        }

        public static class AddressType
        {
            public const string MainLabel = "Main";
            public const string DeliveryLabel = "Delivery";
        }

        public static class EmailType
        {
            public const string PersonalLabel = "Personal";
        }

        public static class CustomFieldType
        {
            public const string StringType = "StringType";
        }
    }
}
