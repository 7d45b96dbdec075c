/*
 * Converts customer records in both directions between the local company and contact records
 * (CompanyLong, ContactLong, wrapped in InfoFloCustomer) and QuickBooks customers
 * (QuickBooksCustomer, whose Entity is an Intuit Customer). ConvertInfoFloToExternal and
 * ConvertExternalToInfoFlo are the entry points. They choose the company or contact variant and
 * delegate to one of four internal converters. Outbound, addresses, notes, names, a ranked choice
 * of phone numbers, the default email and the homepage are copied, then configured custom-field
 * mappings are applied. Inbound, the same fields are merged into an existing or new local record,
 * phone numbers are matched by label or by parsed number, and default flags are settled.
 * Initialize must run first, because it loads the name-order setting used for contact display
 * names.
 */
using Intuit.Ipp.Data;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;
using EntityBase = PELDEBEX.ServerCluster.Entity.EntityBase;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <summary>
    /// Besides its injected services, the converter holds one piece of mutable state: _isNameComma,
    /// which Initialize sets. Every conversion method builds or updates the object it is given and
    /// returns it. Each call loads metadata and mapping rows afresh through the DAOs and meta
    /// services, so conversions do not share caches between calls.
    /// </summary>
    public class QuickBooksContactConverter : SyncEntityConvertService<string, InfoFloCustomer, QuickBooksCustomer>, IQuickBooksContactConverter
    {
        #region Fields

        /// <summary>
        /// The logger category comes from the declaring type found by reflection, so log entries
        /// are tagged with this converter's type. The conditional access leaves a null type if
        /// reflection returns no method.
        /// </summary>
        private static readonly ILogger Logger = AppLogger.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private readonly ICompanyDao _companyDao;
        private readonly IQuickBooksCustomerMappingDao _quickBooksCustomerMappingDao;
        private readonly ICustomMappingFieldServiceFactory _customMappingFieldServiceFactory;
        private readonly IContactMetaService _contactMetaService;
        private readonly ICompanyMetaService _companyMetaService;
        private readonly IQuickBooksConfigService _quickBooksConfigService;
        private readonly IInfoFloCustomerService _infoFloCustomerService;
        /// <summary>
        /// This clock supplies ModifiedOn on imported records. Every timestamp the converter
        /// writes, apart from CreatedOn, comes from its UtcNow.
        /// </summary>
        private readonly IDateTime _dateTime;
        private readonly IServerSettingDao _serverSettingDao;
        /// <summary>
        /// Holds the parsed server setting that is passed to NameUtils.GetFullName when a contact's
        /// DisplayName is built for export. It stays false until Initialize reads a true value.
        /// </summary>
        private bool _isNameComma;

        #endregion

        #region Constructors

        public QuickBooksContactConverter(
            IContactMetaService contactMetaService,
            ICompanyMetaService companyMetaService,
            IQuickBooksCustomerMappingDao quickBooksCustomerMappingDao,
            ICustomMappingFieldServiceFactory customMappingFieldServiceFactory,
            ICompanyDao companyDao,
            IQuickBooksConfigService quickBooksConfigService,
            IInfoFloCustomerService infoFloCustomerService,
            IServerSettingDao serverSettingDao)
        {
            this._contactMetaService = contactMetaService;
            this._companyMetaService = companyMetaService;
            this._quickBooksCustomerMappingDao = quickBooksCustomerMappingDao;
            this._customMappingFieldServiceFactory = customMappingFieldServiceFactory;
            this._companyDao = companyDao;
            this._quickBooksConfigService = quickBooksConfigService;
            this._infoFloCustomerService = infoFloCustomerService;
            this._serverSettingDao = serverSettingDao;
            // The clock is created here rather than received as a constructor argument, so every
            // instance uses the system time from DateTimeSystem.
            this._dateTime = new DateTimeSystem();
        }

        #endregion

        #region SyncEntityConvertService Members

        /// <summary>
        /// Runs the base initialization, then reads one server setting into _isNameComma. A missing
        /// setting, a value that does not parse as a boolean, or a DAO exception all leave the flag
        /// false, so a failed lookup never aborts initialization.
        /// </summary>
        public override void Initialize(SyncConfig syncConfig)
        {
            base.Initialize(syncConfig);
            var isNameComma = false;
            try
            {
                // The setting key is looked up by its exact string. A null result means the
                // setting row does not exist, and the flag stays false.
                var serverSetting = _serverSettingDao.Get("DataMigration_OrderInNameNeedSplitByComma");
                if (serverSetting != null)
                {
                    // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                    // whitespace. Any other text, such as "1" or "yes", makes it return false and
                    // sets isNameComma to false.
                    bool.TryParse(serverSetting.Value, out isNameComma);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so initialization continues with the
                // non-comma name order.
                Logger.LogError(ex, $"{nameof(Initialize)}. Could not get value DataMigration_OrderInNameNeedSplitByComma from DB");
                isNameComma = false;
            }
            _isNameComma = isNameComma;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds or updates a QuickBooks customer from a local company. When quickBooksCustomer is
        /// null, a new one is created with the required finance defaults. Otherwise the given
        /// object is modified in place and returned, so the caller's instance is the result.
        /// isQuickBooksDesktop only controls whether a mobile number is exported. The phone logic
        /// removes numbers from the company's phone list as it assigns them.
        /// </summary>
        internal QuickBooksCustomer ConvertInfoFloToQuickBooks(CompanyLong companyLong, bool isQuickBooksDesktop, QuickBooksCustomer quickBooksCustomer = null)
        {
            // A CompanyLong without its Company entity is treated as a hard error. The caller gets
            // an ApplicationException rather than a null result.
            if (companyLong?.Company == null)
            {
                const string message = "Cannot convert to Quick Books object as there is no Company.";
                Logger.LogError($"{GetType().Name}. {message}");
                throw new ApplicationException(message);
            }
            if (quickBooksCustomer == null)
            {
                // Each value-type property is paired with a ...Specified flag set to true. Under
                // the XmlSerializer pattern used by the Intuit data classes, a value without its
                // Specified flag set is not serialized. Without these flags the defaults of false
                // and zero would be left out.
                quickBooksCustomer = new QuickBooksCustomer
                {
                    Entity =
                    {
                        //===================================================
                        // required attribute of Finance object
                        //===================================================
                        Taxable = false,
                        TaxableSpecified = true,
                        Job = false,
                        JobSpecified = true,
                        BillWithParent = false,
                        BillWithParentSpecified = true,
                        Balance = 0m,
                        BalanceSpecified = true,
                        BalanceWithJobs = 0m,
                        BalanceWithJobsSpecified = true
                        //===================================================
                    }
                };
            }
            var customer = quickBooksCustomer.Entity;
            // The custom-field setter delegate further down adds to this list, so it must exist
            // before the mapping loop runs.
            if (quickBooksCustomer.CustomFields == null)
            {
                quickBooksCustomer.CustomFields = new List<QuickBooksCustomField>();
            }

            //=================================================
            // Initialize Address Objects if it is null
            //=================================================
            if (customer.BillAddr == null)
            {
                customer.BillAddr = new PhysicalAddress();
            }
            if (customer.ShipAddr == null)
            {
                customer.ShipAddr = new PhysicalAddress();
            }
            //=================================================

            //=================================================
            // Initialize contact objects if it is null
            // since Quick Books has the restriction that
            // it must contain at least one detail.
            //=================================================
            if (customer.PrimaryPhone == null)
            {
                customer.PrimaryPhone = new TelephoneNumber();
            }
            if (customer.AlternatePhone == null)
            {
                customer.AlternatePhone = new TelephoneNumber();
            }
            if (customer.Mobile == null)
            {
                customer.Mobile = new TelephoneNumber();
            }
            if (customer.Fax == null)
            {
                customer.Fax = new TelephoneNumber();
            }
            if (customer.PrimaryEmailAddr == null)
            {
                customer.PrimaryEmailAddr = new Intuit.Ipp.Data.EmailAddress();
            }
            //=================================================

            //=================================================
            // Copy Address info
            //=================================================
            var companyLongBillAddress = companyLong.PostAddresses.FirstOrDefault(p => p.IsDefault);
            // The first address flagged IsDefault becomes the QuickBooks billing address. If no
            // address is flagged, the billing fields are blanked rather than left holding values
            // from a reused customer object.
            if (companyLongBillAddress != null)
            {
                customer.BillAddr.Line1 = companyLongBillAddress.Street1;
                customer.BillAddr.Line2 = companyLongBillAddress.Street2;
                customer.BillAddr.Line3 = companyLongBillAddress.Street3;
                customer.BillAddr.Line4 = companyLongBillAddress.Street4;
                customer.BillAddr.City = companyLongBillAddress.City;
                customer.BillAddr.Country = companyLongBillAddress.Country;
                customer.BillAddr.CountrySubDivisionCode = companyLongBillAddress.Region;
                customer.BillAddr.PostalCode = companyLongBillAddress.Zip;
            }
            else
            {
                customer.BillAddr.Line1 = "";
                customer.BillAddr.Line2 = "";
                customer.BillAddr.City = "";
                customer.BillAddr.Country = "";
                customer.BillAddr.CountrySubDivisionCode = "";
                customer.BillAddr.PostalCode = "";
            }
            // The shipping address is the first address not flagged IsDefault. Only the first
            // default and the first non-default address are exported. For example, with three
            // addresses where one is default, the second non-default address is dropped.
            var companyLongShipAddress = companyLong.PostAddresses.FirstOrDefault(p => !p.IsDefault);
            if (companyLongShipAddress != null)
            {
                customer.ShipAddr.Line1 = companyLongShipAddress.Street1;
                customer.ShipAddr.Line2 = companyLongShipAddress.Street2;
                customer.ShipAddr.Line3 = companyLongShipAddress.Street3;
                customer.ShipAddr.Line4 = companyLongShipAddress.Street4;
                customer.ShipAddr.City = companyLongShipAddress.City;
                customer.ShipAddr.Country = companyLongShipAddress.Country;
                customer.ShipAddr.CountrySubDivisionCode = companyLongShipAddress.Region;
                customer.ShipAddr.PostalCode = companyLongShipAddress.Zip;
            }
            else
            {
                customer.ShipAddr.Line1 = "";
                customer.ShipAddr.Line2 = "";
                customer.ShipAddr.City = "";
                customer.ShipAddr.Country = "";
                customer.ShipAddr.CountrySubDivisionCode = "";
                customer.ShipAddr.PostalCode = "";
            }
            //=================================================

            customer.Notes = string.IsNullOrWhiteSpace(companyLong.Company.Comment)
                ? ""
                : companyLong.Company.Comment.Replace(StringUtils.JoinNewLineSeparator, StringUtils.EnvNewLine);
            // DisplayName is taken from the Company's ToString result, while CompanyName is taken
            // from the CompanyName field. The two can differ, depending on how Company formats
            // itself.
            customer.CompanyName = companyLong.Company.CompanyName;
            customer.DisplayName = companyLong.Company.ToString();

            //=================================================
            // Update default Company info
            //=================================================
            customer.Active = true;
            // The exported customer is always marked active. ActiveSpecified makes the serializer
            // emit the value.
            customer.ActiveSpecified = true;
            //=================================================

            //=================================================
            // Change Phone Number and Email list into
            // Quickbooks format since there different structure
            // and take note not to hard code the Detail type
            // instead take in any detail type as is but use
            // the default Quickbooks label. For further info
            // please refer to item Contact
            //=================================================
            var phones = companyLong.PhoneNumbers;
            // Phone slots are filled in a fixed order: primary, alternate, fax, mobile, then
            // fallbacks for primary and alternate. Each slot tries an exact label first and a
            // keyword match second. Each match is removed from phones so later slots cannot reuse
            // it. Example: A matches FaxLabel exactly, and B and C match no label or keyword, with
            // B flagged default. Primary and alternate get null, fax gets A and mobile gets null.
            // The primary fallback then takes default B, and the alternate fallback takes C, now
            // at index zero.
            var isPhoneExist = false;
            // The exact match trims the stored label but compares it whole, so a label such as the
            // BusinessLabel value with trailing spaces still matches.
            var findPhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
            if (findPhone != null)
            {
                customer.PrimaryPhone.FreeFormNumber = findPhone.ToString();
                phones.Remove(findPhone);
                isPhoneExist = true;
            }
            else
            {
                // The fallback matches the phone keyword anywhere in the label,
                // case-insensitively. A number without a label matches no keyword.
                findPhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.Phone, StringComparison.OrdinalIgnoreCase) > -1);
                if (findPhone != null)
                {
                    customer.PrimaryPhone.FreeFormNumber = findPhone.ToString();
                    phones.Remove(findPhone);
                    isPhoneExist = true;
                }
                else
                {
                    // The slot is cleared rather than left unchanged, so a primary number from a
                    // reused customer is dropped unless a fallback below refills it.
                    customer.PrimaryPhone.FreeFormNumber = null;
                }
            }
            // The alternate slot mirrors the primary: an exact HomeLabel match first, then the
            // AltPhone keyword. Numbers already taken for the primary slot are no longer in
            // phones.
            var isAltPhoneExist = false;
            var findAltPhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
            if (findAltPhone != null)
            {
                customer.AlternatePhone.FreeFormNumber = findAltPhone.ToString();
                phones.Remove(findAltPhone);
                isAltPhoneExist = true;
            }
            else
            {
                findAltPhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.AltPhone, StringComparison.OrdinalIgnoreCase) > -1);
                if (findAltPhone != null)
                {
                    customer.AlternatePhone.FreeFormNumber = findAltPhone.ToString();
                    phones.Remove(findAltPhone);
                    isAltPhoneExist = true;
                }
                else
                {
                    customer.AlternatePhone.FreeFormNumber = null;
                }
            }
            // The fax slot tracks no flag because it has no fallback. If neither the exact
            // FaxLabel nor the Fax keyword matches, the fax stays null, even when unassigned
            // numbers remain.
            var findFax = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
            if (findFax != null)
            {
                customer.Fax.FreeFormNumber = findFax.ToString();
                phones.Remove(findFax);
            }
            else
            {
                findFax = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.Fax, StringComparison.OrdinalIgnoreCase) > -1);
                if (findFax != null)
                {
                    customer.Fax.FreeFormNumber = findFax.ToString();
                    phones.Remove(findFax);
                }
                else
                {
                    customer.Fax.FreeFormNumber = null;
                }
            }
            // The mobile slot is filled only for QuickBooks Online. For desktop, mobile-labelled
            // numbers stay in phones and can land in the primary or alternate slot through the
            // fallbacks below.
            if (!isQuickBooksDesktop)
            {
                var findMobilePhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                if (findMobilePhone != null)
                {
                    customer.Mobile.FreeFormNumber = findMobilePhone.ToString();
                    phones.Remove(findMobilePhone);
                }
                else
                {
                    // The keyword fallback accepts either of two keywords, MobilePhone or
                    // CellPhone, anywhere in the label, ignoring case. A null label yields null,
                    // which is never greater than -1.
                    findMobilePhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.MobilePhone, StringComparison.OrdinalIgnoreCase) > -1
                        || p.Label?.IndexOf(SyncConstant.PhoneType.CellPhone, StringComparison.OrdinalIgnoreCase) > -1);
                    if (findMobilePhone != null)
                    {
                        customer.Mobile.FreeFormNumber = findMobilePhone.ToString();
                        phones.Remove(findMobilePhone);
                    }
                    else
                    {
                        customer.Mobile.FreeFormNumber = null;
                    }
                }
            }
            else
            {
                // Desktop customers always have their mobile number cleared on export.
                customer.Mobile.FreeFormNumber = null;
            }
            // This fallback runs only when neither the BusinessLabel nor the Phone keyword
            // matched. It prefers the leftover number flagged IsDefault and otherwise takes the
            // first leftover in list order. The Count check guards phones[0] against an empty
            // list.
            if (!isPhoneExist && phones.Count > 0)
            {
                var findFreeForm = phones.FirstOrDefault(p => p.IsDefault);
                if (findFreeForm != null)
                {
                    customer.PrimaryPhone.FreeFormNumber = findFreeForm.ToString();
                    phones.Remove(findFreeForm);
                }
                else
                {
                    var findPhoneObj = phones[0];
                    customer.PrimaryPhone.FreeFormNumber = findPhoneObj.ToString();
                    phones.Remove(findPhoneObj);
                }
            }
            // After the primary fallback, whatever number is now first becomes the alternate
            // phone. With nothing left, the alternate is cleared.
            if (!isAltPhoneExist)
            {
                if (phones.Count > 0)
                {
                    var findCompanyPhone = phones[0];
                    customer.AlternatePhone.FreeFormNumber = findCompanyPhone.ToString();
                    phones.Remove(findCompanyPhone);
                }
                else
                {
                    customer.AlternatePhone.FreeFormNumber = null;
                }
            }
            //=================================================

            //=================================================
            // Copy Email info
            //=================================================
            var emailAddress = companyLong.EmailAddresses.FirstOrDefault(p => p.IsDefault);
            // Only the email flagged IsDefault is exported. With no default email, the address is
            // set to an empty string rather than leaving an earlier value.
            customer.PrimaryEmailAddr.Address = emailAddress != null ? emailAddress.Email : "";

            // Uri.IsWellFormedUriString returns false for null or empty input and for malformed
            // text. In those cases WebAddr is replaced by an empty WebSiteAddress, so an old URI
            // on a reused customer is dropped.
            if (Uri.IsWellFormedUriString(companyLong.Company.Homepage, UriKind.RelativeOrAbsolute))
            {
                customer.WebAddr = new WebSiteAddress() {URI = companyLong.Company.Homepage};
            }
            else
            {
                customer.WebAddr = new WebSiteAddress();
            }
            //=================================================

            //===========================================================
            // Copy the custom mapping fields if exist
            //===========================================================
            var companyMetas = _companyMetaService.LoadAll();
            // Each stored mapping of type InfoFloInfo gets its own mapping service. The delegates
            // below read local extension values and write QuickBooks custom fields. The mapping
            // rows are read from the DAO on every conversion.
            foreach (var quickBooksCustomerMapping in _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.InfoFloInfo).ToList())
            {
                // The factory takes four delegates. For export only the first, which reads the
                // local value, and the fourth, which writes the external value, are supplied. The
                // inbound converters supply only the second and third.
                var quickBooksCustomMappingFieldService = _customMappingFieldServiceFactory.CreateCustomMappingFieldService(
                    (entity, property) =>
                    {
                        // A metadata entry is matched by its Description against the mapping field
                        // name, ignoring case under the current culture. SingleOrDefault throws
                        // InvalidOperationException if two entries share that description. With no
                        // match, an empty string is returned as the value.
                        CompanyMeta meta = companyMetas.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (meta == null) return "";
                        else
                        {
                            var value = companyLong.Extension?.Extensions?[meta.Name];
                            // For multiple-choice fields only the first selected choice is
                            // exported, because the QuickBooks custom field holds a single string.
                            // A value that is not an IList of strings yields null.
                            if (meta.DataType == DataType.MultipleChoice)
                                return (value as IList<string>)?[0];
                            else
                                return value?.ToString();
                        }
                    },
                    null,
                    null,
                    (entity, property, value) =>
                    {
                        // The field is looked up by name in the customer's existing custom fields.
                        // If it is missing, a string-typed field is created and appended, so
                        // repeated runs update one entry per name instead of adding duplicates.
                        QuickBooksCustomField customField = quickBooksCustomer.CustomFields.FirstOrDefault(e => StringUtils.EqualsInvariant(e.Name, property.FieldName));
                        if (customField == null)
                        {
                            customField = new QuickBooksCustomField()
                            {
                                Name = property.FieldName,
                                Type = SyncConstant.CustomFieldType.StringType,
                            };
                            // CustomFields is already initialized near the top of the method, so
                            // this inner check only matters if something replaces the list while
                            // translation runs.
                            if (quickBooksCustomer.CustomFields == null)
                            {
                                quickBooksCustomer.CustomFields = new List<QuickBooksCustomField>();
                            }
                            quickBooksCustomer.CustomFields.Add(customField);
                        }
                        // A null source value clears the custom field's Value but keeps the entry
                        // in the list.
                        customField.Value = value != null ? value.ToString() : null;
                    });
                //===================================================

                quickBooksCustomMappingFieldService.TranslateFromInfoFloToExternal(companyLong.Company, customer, quickBooksCustomerMapping);
            }

            // The returned object is the same instance that was passed in whenever one was
            // supplied.
            return quickBooksCustomer;
        }

        /// <summary>
        /// This contact counterpart of the company export fills the same address, phone, email,
        /// homepage and custom-field sections in the same way and order. It also copies name parts,
        /// builds DisplayName from first, middle and last name, and works out CompanyName from the
        /// contact's linked companies.
        /// </summary>
        internal QuickBooksCustomer ConvertInfoFloToQuickBooks(ContactLong contactLong, bool isQuickBooksDesktop, QuickBooksCustomer quickBooksCustomer = null)
        {
            // A ContactLong without its Contact entity raises an ApplicationException, like the
            // company variant.
            if (contactLong?.Contact == null)
            {
                const string message = "Cannot convert to Quick Books object as there is no Contact.";
                Logger.LogError($"{GetType().Name}. {message}");
                throw new ApplicationException(message);
            }
            if (quickBooksCustomer == null)
            {
                quickBooksCustomer = new QuickBooksCustomer
                {
                    Entity =
                    {
                        //===================================================
                        // required attribute of Finance object
                        //===================================================
                        Taxable = false,
                        TaxableSpecified = true,
                        Job = false,
                        JobSpecified = true,
                        BillWithParent = false,
                        BillWithParentSpecified = true,
                        Balance = 0m,
                        BalanceSpecified = true,
                        BalanceWithJobs = 0m,
                        BalanceWithJobsSpecified = true
                        //===================================================
                    }
                };
            }
            var customer = quickBooksCustomer.Entity;
            if (quickBooksCustomer.CustomFields == null)
            {
                quickBooksCustomer.CustomFields = new List<QuickBooksCustomField>();
            }

            //=================================================
            // Initialize Address Objects if it is null
            //=================================================
            if (customer.BillAddr == null)
            {
                customer.BillAddr = new PhysicalAddress();
            }
            if (customer.ShipAddr == null)
            {
                customer.ShipAddr = new PhysicalAddress();
            }
            //=================================================

            //=================================================
            // Initialize contact objects if it is null
            // since Quick Books has the restriction that
            // it must contain at least one detail.
            //=================================================
            if (customer.PrimaryPhone == null)
            {
                customer.PrimaryPhone = new TelephoneNumber();
            }
            if (customer.AlternatePhone == null)
            {
                customer.AlternatePhone = new TelephoneNumber();
            }
            if (customer.Mobile == null)
            {
                customer.Mobile = new TelephoneNumber();
            }
            if (customer.Fax == null)
            {
                customer.Fax = new TelephoneNumber();
            }
            if (customer.PrimaryEmailAddr == null)
            {
                customer.PrimaryEmailAddr = new Intuit.Ipp.Data.EmailAddress();
            }
            //=================================================

            //=================================================
            // Copy Address info
            //=================================================
            var contactLongBillAddress = contactLong.PostAddresses.FirstOrDefault(p => p.IsDefault);
            if (contactLongBillAddress != null)
            {
                customer.BillAddr.Line1 = contactLongBillAddress.Street1;
                customer.BillAddr.Line2 = contactLongBillAddress.Street2;
                customer.BillAddr.Line3 = contactLongBillAddress.Street3;
                customer.BillAddr.Line4 = contactLongBillAddress.Street4;
                customer.BillAddr.City = contactLongBillAddress.City;
                customer.BillAddr.Country = contactLongBillAddress.Country;
                customer.BillAddr.CountrySubDivisionCode = contactLongBillAddress.Region;
                customer.BillAddr.PostalCode = contactLongBillAddress.Zip;
            }
            else
            {
                customer.BillAddr.Line1 = "";
                customer.BillAddr.Line2 = "";
                customer.BillAddr.City = "";
                customer.BillAddr.Country = "";
                customer.BillAddr.CountrySubDivisionCode = "";
                customer.BillAddr.PostalCode = "";
            }
            var contactLongShipAddress = contactLong.PostAddresses.FirstOrDefault(p => !p.IsDefault);
            if (contactLongShipAddress != null)
            {
                customer.ShipAddr.Line1 = contactLongShipAddress.Street1;
                customer.ShipAddr.Line2 = contactLongShipAddress.Street2;
                customer.ShipAddr.Line3 = contactLongShipAddress.Street3;
                customer.ShipAddr.Line4 = contactLongShipAddress.Street4;
                customer.ShipAddr.City = contactLongShipAddress.City;
                customer.ShipAddr.Country = contactLongShipAddress.Country;
                customer.ShipAddr.CountrySubDivisionCode = contactLongShipAddress.Region;
                customer.ShipAddr.PostalCode = contactLongShipAddress.Zip;
            }
            else
            {
                customer.ShipAddr.Line1 = "";
                customer.ShipAddr.Line2 = "";
                customer.ShipAddr.City = "";
                customer.ShipAddr.Country = "";
                customer.ShipAddr.CountrySubDivisionCode = "";
                customer.ShipAddr.PostalCode = "";
            }
            //=================================================

            customer.Notes = string.IsNullOrWhiteSpace(contactLong.Contact.Comment)
                ? ""
                : contactLong.Contact.Comment.Replace(StringUtils.JoinNewLineSeparator, StringUtils.EnvNewLine);
            // Prefix goes to Title and JobTitle goes to Suffix. The import reads Suffix back into
            // JobTitle, so the pair round-trips.
            customer.Title = contactLong.Contact.Prefix;
            customer.GivenName = contactLong.Contact.FirstName;
            customer.MiddleName = contactLong.Contact.MiddleName;
            customer.FamilyName = contactLong.Contact.LastName;
            customer.Suffix = contactLong.Contact.JobTitle;
            // The order of the name parts in DisplayName depends on _isNameComma, as loaded by
            // Initialize. If Initialize has not run, the flag is false.
            customer.DisplayName = NameUtils.GetFullName(contactLong.Contact.FirstName,
                contactLong.Contact.MiddleName,
                contactLong.Contact.LastName, _isNameComma);
            //=================================================
            // Update default Company info
            //=================================================
            customer.Active = true;
            customer.ActiveSpecified = true;
            //=================================================

            //=================================================
            // Get Company Name from Work Company
            //=================================================
            var workCompanies = contactLong.BusinessEntities?.Where(e => e.EntityType == EntityType.Company).ToList();
            // The CompanyName already on the QuickBooks customer is kept only if a company with
            // that name exists and is one of the contact's linked companies. Otherwise the first
            // linked company's name is used. Example: the customer says "Acme" and the contact
            // links only to "Beta", so "Acme" is blanked and "Beta" is written. A contact with no
            // linked companies always gets an empty CompanyName.
            if (workCompanies != null && workCompanies.Count != 0)
            {
                if (!string.IsNullOrWhiteSpace(customer.CompanyName))
                {
                    // The name lookup goes through the company DAO. Even when a company with that
                    // name exists, it is discarded unless its Id is among the contact's linked
                    // entities.
                    var company = _companyDao.GetByName(customer.CompanyName);
                    if (company != null && !workCompanies.Exists(m => m.Id == company.Id))
                        company = null;
                    if(company == null)
                        customer.CompanyName = "";
                }
                if (string.IsNullOrWhiteSpace(customer.CompanyName))
                {
                    // Only the first linked company is consulted. If the DAO returns null for that
                    // Id, CompanyName stays empty.
                    var mainCompany = _companyDao.Get(workCompanies[0].Id);
                    if (mainCompany != null)
                    {
                        customer.CompanyName = mainCompany.Name;
                    }
                }
            }
            else
            {
                customer.CompanyName = "";
            }
            //=================================================

            //=================================================
            // Change Phone Number and Email list into
            // Quickbooks format since there different structure
            // and take note not to hard code the Detail type
            // instead take in any detail type as is but use
            // the default Quickbooks label. For further info
            // please refer to item Contact
            //=================================================
            var phones = contactLong.PhoneNumbers;
            // The phone slots are filled exactly as in the company export: exact label, then
            // keyword, then the default number, then the first leftover. Assigned numbers are
            // removed from phones.
            var isPhoneExist = false;
            var findPhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
            if (findPhone != null)
            {
                customer.PrimaryPhone.FreeFormNumber = findPhone.ToString();
                phones.Remove(findPhone);
                isPhoneExist = true;
            }
            else
            {
                findPhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.Phone, StringComparison.OrdinalIgnoreCase) > -1);
                if (findPhone != null)
                {
                    customer.PrimaryPhone.FreeFormNumber = findPhone.ToString();
                    phones.Remove(findPhone);
                    isPhoneExist = true;
                }
                else
                {
                    customer.PrimaryPhone.FreeFormNumber = null;
                }
            }
            var isAltPhoneExist = false;
            var findAltPhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
            if (findAltPhone != null)
            {
                customer.AlternatePhone.FreeFormNumber = findAltPhone.ToString();
                phones.Remove(findAltPhone);
                isAltPhoneExist = true;
            }
            else
            {
                findAltPhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.AltPhone, StringComparison.OrdinalIgnoreCase) > -1);
                if (findAltPhone != null)
                {
                    customer.AlternatePhone.FreeFormNumber = findAltPhone.ToString();
                    phones.Remove(findAltPhone);
                    isAltPhoneExist = true;
                }
                else
                {
                    customer.AlternatePhone.FreeFormNumber = null;
                }
            }
            var findFax = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
            if (findFax != null)
            {
                customer.Fax.FreeFormNumber = findFax.ToString();
                phones.Remove(findFax);
            }
            else
            {
                findFax = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.Fax, StringComparison.OrdinalIgnoreCase) > -1);
                if (findFax != null)
                {
                    customer.Fax.FreeFormNumber = findFax.ToString();
                    phones.Remove(findFax);
                }
                else
                {
                    customer.Fax.FreeFormNumber = null;
                }
            }
            // As for companies, mobile is exported only for QuickBooks Online. On desktop,
            // mobile-labelled numbers remain available to the primary and alternate fallbacks.
            if (!isQuickBooksDesktop)
            {
                var findMobilePhone = phones.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                if (findMobilePhone != null)
                {
                    customer.Mobile.FreeFormNumber = findMobilePhone.ToString();
                    phones.Remove(findMobilePhone);
                }
                else
                {
                    findMobilePhone = phones.FirstOrDefault(p => p.Label?.IndexOf(SyncConstant.PhoneType.MobilePhone, StringComparison.OrdinalIgnoreCase) > -1
                        || p.Label?.IndexOf(SyncConstant.PhoneType.CellPhone, StringComparison.OrdinalIgnoreCase) > -1);
                    if (findMobilePhone != null)
                    {
                        customer.Mobile.FreeFormNumber = findMobilePhone.ToString();
                        phones.Remove(findMobilePhone);
                    }
                    else
                    {
                        customer.Mobile.FreeFormNumber = null;
                    }
                }
            }
            else
            {
                customer.Mobile.FreeFormNumber = null;
            }
            if (!isPhoneExist && phones.Count > 0)
            {
                var findFreeForm = phones.FirstOrDefault(p => p.IsDefault);
                if (findFreeForm != null)
                {
                    customer.PrimaryPhone.FreeFormNumber = findFreeForm.ToString();
                    phones.Remove(findFreeForm);
                }
                else
                {
                    var findPhoneObj = phones[0];
                    customer.PrimaryPhone.FreeFormNumber = findPhoneObj.ToString();
                    phones.Remove(findPhoneObj);
                }
            }
            if (!isAltPhoneExist)
            {
                if (phones.Count > 0)
                {
                    var findCompanyPhone = phones[0];
                    customer.AlternatePhone.FreeFormNumber = findCompanyPhone.ToString();
                    phones.Remove(findCompanyPhone);
                }
                else
                {
                    customer.AlternatePhone.FreeFormNumber = null;
                }
            }
            //=================================================

            //=================================================
            // Copy Email info
            //=================================================
            var emailAddress = contactLong.EmailAddresses.FirstOrDefault(p => p.IsDefault);
            // Only the default email is exported. Without one, the QuickBooks primary email
            // address becomes an empty string.
            customer.PrimaryEmailAddr.Address = emailAddress != null ? emailAddress.Email : "";

            if (Uri.IsWellFormedUriString(contactLong.Contact.Homepage, UriKind.RelativeOrAbsolute))
            {
                customer.WebAddr = new WebSiteAddress() {URI = contactLong.Contact.Homepage};
            }
            else
            {
                customer.WebAddr = new WebSiteAddress();
            }
            //=================================================

            //===========================================================
            // Copy the custom mapping fields if exist
            //===========================================================
            var contactMetas = _contactMetaService.LoadAll();
            // Custom fields are mapped with contact metadata rather than company metadata.
            // Otherwise the read and write delegates behave like the company export's.
            foreach (var quickBooksCustomerMapping in _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.InfoFloInfo).ToList())
            {
                // ================================
                // Copy the custom mapping fields
                // ================================
                var quickBooksCustomMappingFieldService = _customMappingFieldServiceFactory.CreateCustomMappingFieldService(
                    (entity, property) =>
                    {
                        // Metadata is matched by Description against the field name, ignoring
                        // case, and SingleOrDefault throws if two entries match. An unmatched
                        // field exports an empty string.
                        ContactMeta meta = contactMetas.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (meta == null) return "";
                        else
                        {
                            var value = contactLong.Extension?.Extensions?[meta.Name];
                            if (meta.DataType == DataType.MultipleChoice)
                                return (value as IList<string>)?[0];
                            else
                                return value?.ToString();
                        }
                    },
                    null,
                    null,
                    (entity, property, value) =>
                    {
                        QuickBooksCustomField customField = quickBooksCustomer.CustomFields.FirstOrDefault(e => StringUtils.EqualsInvariant(e.Name, property.FieldName));
                        if (customField == null)
                        {
                            customField = new QuickBooksCustomField()
                            {
                                Name = property.FieldName,
                                Type = SyncConstant.CustomFieldType.StringType,
                            };
                            if (quickBooksCustomer.CustomFields == null)
                            {
                                quickBooksCustomer.CustomFields = new List<QuickBooksCustomField>();
                            }
                            quickBooksCustomer.CustomFields.Add(customField);
                        }
                        customField.Value = value != null ? value.ToString() : null;
                    });

                quickBooksCustomMappingFieldService.TranslateFromInfoFloToExternal(contactLong.Contact, customer, quickBooksCustomerMapping);
            }

            return quickBooksCustomer;
        }

        /// <summary>
        /// Reports whether a QuickBooks address carries any text worth importing. It checks Line1,
        /// Line2, City, Country, CountrySubDivisionCode and PostalCode, and treats whitespace as
        /// empty. An address with text only in Line3 or Line4 counts as empty and is skipped by the
        /// importers.
        /// </summary>
        private bool ExistAnyInfo(PhysicalAddress address)
        {
            if (address is null) return false;
            return !string.IsNullOrWhiteSpace(address.Line1)
                || !string.IsNullOrWhiteSpace(address.Line2)
                || !string.IsNullOrWhiteSpace(address.City)
                || !string.IsNullOrWhiteSpace(address.Country)
                || !string.IsNullOrWhiteSpace(address.CountrySubDivisionCode)
                || !string.IsNullOrWhiteSpace(address.PostalCode);
        }

        /// <summary>
        /// Overwrites an existing local phone number with the parsed parts of freeFormNumber.
        /// PhoneNumberUtil.Parse returns four parts, which go into CountryCode, AreaCode,
        /// LocalNumber and Extension in that order. A blank label falls back to BusinessLabel.
        /// </summary>
        private void AssignPhoneNumber(ref Property.PhoneNumber phoneNumber, string freeFormNumber, string label, bool defaultPhone)
        {
            // A null target throws immediately, before any field is touched.
            if (phoneNumber == null) throw new ArgumentNullException(nameof(phoneNumber));
            phoneNumber.Label = string.IsNullOrWhiteSpace(label) ? SyncConstant.PhoneType.BusinessLabel : label;
            var result = PhoneNumberUtil.Parse(freeFormNumber, StringUtils.Intl);
            phoneNumber.CountryCode = result.Item1;
            phoneNumber.AreaCode = result.Item2;
            phoneNumber.LocalNumber = result.Item3;
            phoneNumber.Extension = result.Item4;
            phoneNumber.IsDefault = defaultPhone;
        }

        /// <summary>
        /// Builds a throwaway PhoneNumber by parsing freeFormNumber the same way stored numbers are
        /// built, then searches the list by FullNumber. A null freeFormNumber returns null without
        /// parsing.
        /// </summary>
        private Property.PhoneNumber FindPhoneByFreeFormNumber(IList<Property.PhoneNumber> phones, string freeFormNumber)
        {
            if (freeFormNumber == null) return null;
            var pnInstance = new Property.PhoneNumber();
            AssignPhoneNumber(ref pnInstance, freeFormNumber, null, false);
            // When two stored numbers share the same FullNumber, the first is taken. Both sides
            // go through the same parse before comparison, so only the parsed number matters, not
            // its formatting.
            return phones.FirstOrDefault(x => StringUtils.EqualsInvariant(x.FullNumber, pnInstance.FullNumber));
        }

        /// <summary>
        /// Creates a new local phone number from free-form text with the same parsing as
        /// AssignPhoneNumber. It differs only in returning a fresh object, with IsDefault set from
        /// the argument.
        /// </summary>
        private Property.PhoneNumber CreatePhoneNumber(string freeFormNumber, string label, bool defaultPhone = false)
        {
            var phone = new Property.PhoneNumber()
            {
                Label = string.IsNullOrWhiteSpace(label) ? SyncConstant.PhoneType.BusinessLabel : label,
                IsDefault = defaultPhone
            };
            var result = PhoneNumberUtil.Parse(freeFormNumber, StringUtils.Intl);
            phone.CountryCode = result.Item1;
            phone.AreaCode = result.Item2;
            phone.LocalNumber = result.Item3;
            phone.Extension = result.Item4;
            return phone;
        }

        /// <summary>
        /// Decides whether a QuickBooks customer becomes a local company or contact. When the
        /// configuration flag IsSyncQuickBooksCompanyToInfoFloContact is set, every customer is a
        /// contact. Otherwise the customer is a company only when given, middle and family names
        /// are all blank and CompanyName has text. The configuration is fetched on every call.
        /// </summary>
        public CustomerType GetQuickBooksCustomerType(Intuit.Ipp.Data.Customer customer)
        {
            if (_quickBooksConfigService.GetQuickBooksConfig().IsSyncQuickBooksCompanyToInfoFloContact)
                return CustomerType.Contact;
            // Example: GivenName "Ann" with CompanyName "Acme" gives Contact. Blank names with
            // CompanyName "Acme" give Company. Blank names with a blank CompanyName give Contact.
            if (string.IsNullOrWhiteSpace(customer.GivenName) && string.IsNullOrWhiteSpace(customer.MiddleName) && string.IsNullOrWhiteSpace(customer.FamilyName)
                && !string.IsNullOrWhiteSpace(customer.CompanyName))
                return CustomerType.Company;
            return CustomerType.Contact;
        }

        /// <summary>
        /// Imports one QuickBooks customer into a local customer, creating an InfoFloCustomer when
        /// none is given. It returns null for a non-QuickBooks configuration or a customer without
        /// an Entity. It classifies the customer, may swap in an existing local record of the new
        /// type, then fills the Company or Contact through the matching converter.
        /// </summary>
        public override InfoFloCustomer ConvertExternalToInfoFlo(SyncConfig syncConfig, QuickBooksCustomer quickBooksCustomer, InfoFloCustomer infoFloCustomer = null)
        {
            // A null syncConfig also fails this type test, so it returns null rather than
            // throwing.
            if (!(syncConfig is QuickBooksSyncConfig quickBooksSyncConfig)) return null;
            // The desktop flag only affects mobile numbers in the converters below.
            var isQuickBooksDesktop = syncConfig is QuickBooksDesktopConfig;

            // The missing-entity case is logged and returns null here. The internal converters
            // would throw an ApplicationException for the same input.
            if (quickBooksCustomer?.Entity == null)
            {
                Logger.LogError($"{GetType().Name}. {SyncMessageException.QuickBooksCustomerIsNull}");
                return null;
            }
            var email = quickBooksCustomer.Entity.PrimaryEmailAddr?.Address?.Trim();
            var customerName = quickBooksCustomer.Entity.CompanyName;
            // The classification is computed once and drives both the lookup block and the
            // conversion block below. Because GetQuickBooksCustomerType returns only Company or
            // Contact, exactly one branch of each if/else-if runs.
            var customerType = GetQuickBooksCustomerType(quickBooksCustomer.Entity);

            //==========================================================
            // check exist contact or company if  customer type is change.
            //==========================================================
            if (infoFloCustomer == null) infoFloCustomer = new InfoFloCustomer();
            // When the QuickBooks customer is classed as a company but the given local customer is
            // not already a company, an existing company with the same CompanyName for this user
            // is fetched. The converter then updates that company instead of building a new one.
            // With no match, infoFloCustomer.Company keeps whatever it held.
            if (customerType == CustomerType.Company)
            {
                if (infoFloCustomer.CustomerType != CustomerType.Company && !string.IsNullOrWhiteSpace(customerName))
                {
                    // The lookup is scoped to the sync user and keyed by the company name exactly
                    // as it is in QuickBooks.
                    var existInfoFloCustomer = _infoFloCustomerService.GetCustomer(quickBooksSyncConfig.UserId, CustomerType.Company, customerName);
                    if (existInfoFloCustomer != null)
                    {
                        infoFloCustomer.Company = existInfoFloCustomer.Company;
                    }
                }
            }
            else if(customerType == CustomerType.Contact)
            {
                // For contacts the match key is the trimmed primary email. A customer without an
                // email skips the lookup, and conversion then starts from infoFloCustomer.Contact,
                // which may be null.
                if (infoFloCustomer.CustomerType != CustomerType.Contact && !string.IsNullOrWhiteSpace(email))
                {
                    var existInfoFloCustomer = _infoFloCustomerService.GetCustomer(quickBooksSyncConfig.UserId, CustomerType.Contact, email);
                    if (existInfoFloCustomer != null)
                    {
                        infoFloCustomer.Contact = existInfoFloCustomer.Contact;
                    }
                }
            }
            //==========================================================

            if (customerType == CustomerType.Company)
            {
                // Company is chosen only when CompanyName has text, so the blank-name check inside
                // ConvertQuickBooksToInfoFloCompany does not throw on this path.
                var companyLong = ConvertQuickBooksToInfoFloCompany(quickBooksCustomer, isQuickBooksDesktop, infoFloCustomer.Company);
                if (companyLong == null) return null;
                infoFloCustomer.Company = companyLong;
            }
            else if (customerType == CustomerType.Contact)
            {
                // A null Contact makes the converter build a new ContactLong owned by the current
                // user.
                var contactLong = ConvertQuickBooksToInfoFloContact(quickBooksCustomer, isQuickBooksDesktop, infoFloCustomer.Contact);
                if (contactLong == null) return null;
                infoFloCustomer.Contact = contactLong;
            }

            // Both Company and Contact may be set on the returned object when it was passed in
            // holding the other type. Only the one matching customerType is refreshed here.
            return infoFloCustomer;
        }

        /// <summary>
        /// Exports a local customer by its CustomerType. quickBooksCustomer, when given, is updated
        /// in place by the chosen converter. A null input or a CustomerType that is neither Company
        /// nor Contact is logged and returns null.
        /// </summary>
        public override QuickBooksCustomer ConvertInfoFloToExternal(SyncConfig syncConfig, InfoFloCustomer infoFloCustomer, QuickBooksCustomer quickBooksCustomer = null)
        {
            var isQuickBooksDesktop = syncConfig is QuickBooksDesktopConfig;
            if (infoFloCustomer == null)
            {
                Logger.LogError($"{GetType().Name}. {SyncMessageException.InfoFloCustomerIsNull}");
                return null;
            }
            // The Company or Contact property is passed on unchecked. If it is null, the called
            // converter throws an ApplicationException rather than returning null.
            if(infoFloCustomer.CustomerType == CustomerType.Company)
            {
                return ConvertInfoFloToQuickBooks(infoFloCustomer.Company, isQuickBooksDesktop, quickBooksCustomer);
            }
            else if (infoFloCustomer.CustomerType == CustomerType.Contact)
            {
                return ConvertInfoFloToQuickBooks(infoFloCustomer.Contact, isQuickBooksDesktop, quickBooksCustomer);
            }
            else
            {
                // The message template receives the converter's type name and the unexpected
                // CustomerType value, in that order.
                Logger.LogError(string.Format(SyncMessageException.InfoFloCustomerIsNullObjectContactOrCompany, GetType().Name, infoFloCustomer.CustomerType));
                return null;
            }
        }

        /// <summary>
        /// Merges a QuickBooks customer into a local contact, creating one owned by the current
        /// user when contactLong is null. Lists and the extension are created when missing.
        /// Addresses, notes, names, phones, email and homepage are then copied, defaults are
        /// settled, and the audit fields are stamped before custom-field mappings are applied.
        /// </summary>
        internal ContactLong ConvertQuickBooksToInfoFloContact(QuickBooksCustomer quickBooksCustomer, bool isQuickBooksDesktop, ContactLong contactLong = null)
        {
            if (quickBooksCustomer?.Entity == null)
            {
                const string message = "Cannot convert to InfoFlo object as there is no QuickBooks Customer.";
                Logger.LogError($"{GetType().Name}. {message}");
                throw new ApplicationException(message);
            }

            // The owner comes from the request context header. It is used for OwnerId, CreatedBy
            // and ModifiedBy, so the importing user is recorded as both creator and last editor.
            var ownerId = ContextHeader.GetHeader<Guid>(ContextHeader.InfoFloUserId);

            // A new contact takes its CreatedOn from the QuickBooks record's Timestamp rather than
            // the local clock, while ModifiedOn later uses the local clock.
            if (contactLong == null)
            {
                contactLong = new ContactLong
                {
                    Contact = new Entity.Contact { OwnerId = ownerId, CreatedOn = quickBooksCustomer.Timestamp, CreatedBy = ownerId },
                    OwnerEntity = new Object.Entity(EntityType.Contact, ownerId),
                };
            }

            // These null checks let the rest of the method call FirstOrDefault, Add and Any on
            // every list without guarding, whether the contact is new or loaded with missing
            // collections.
            if (contactLong.PostAddresses == null)
            {
                contactLong.PostAddresses = new List<PostAddress>();
            }

            if (contactLong.EmailAddresses == null)
            {
                contactLong.EmailAddresses = new List<Property.EmailAddress>();
            }
            if (contactLong.PhoneNumbers == null)
            {
                contactLong.PhoneNumbers = new List<Property.PhoneNumber>();
            }
            if (contactLong.Extension == null)
            {
                contactLong.Extension = new ContactExtension();
            }

            if (contactLong.BusinessEntities == null)
            {
                contactLong.BusinessEntities = new List<Object.Entity>();
            }

            var customer = quickBooksCustomer.Entity;

            // ============================================
            // Copy address info from Quickbooks Contact
            // ============================================

            if (ExistAnyInfo(customer.BillAddr))
            {
                // The billing address updates the contact's default address, or a new default with
                // MainLabel when none exists. A billing address with no text is skipped entirely,
                // so existing local addresses are not blanked.
                var address = contactLong.PostAddresses.FirstOrDefault(p => p.IsDefault);
                if (address == null)
                {
                    address = new PostAddress() {IsDefault = true, Label = SyncConstant.AddressType.MainLabel};
                    contactLong.PostAddresses.Add(address);
                }
                address.Street1 = customer.BillAddr.Line1;
                address.Street2 = customer.BillAddr.Line2;
                address.Street3 = customer.BillAddr.Line3;
                address.Street4 = customer.BillAddr.Line4;
                address.City = customer.BillAddr.City;
                address.Country = customer.BillAddr.Country;
                address.Region = customer.BillAddr.CountrySubDivisionCode;
                address.Zip = customer.BillAddr.PostalCode;
            }

            // The shipping address updates the first non-default address, or a new DeliveryLabel
            // address that is not flagged default. Other stored addresses are left untouched.
            if (ExistAnyInfo(customer.ShipAddr))
            {
                var address = contactLong.PostAddresses.FirstOrDefault(p => !p.IsDefault);
                if (address == null)
                {
                    address = new PostAddress() {Label = SyncConstant.AddressType.DeliveryLabel};
                    contactLong.PostAddresses.Add(address);
                }
                address.Street1 = customer.ShipAddr.Line1;
                address.Street2 = customer.ShipAddr.Line2;
                address.Street3 = customer.ShipAddr.Line3;
                address.Street4 = customer.ShipAddr.Line4;
                address.City = customer.ShipAddr.City;
                address.Country = customer.ShipAddr.Country;
                address.Region = customer.ShipAddr.CountrySubDivisionCode;
                address.Zip = customer.ShipAddr.PostalCode;
            }

            // Newlines are converted in the opposite direction from the export, turning
            // environment newlines back into the join separator, so a note round-trips. A blank
            // note clears the comment.
            contactLong.Contact.Comment = string.IsNullOrWhiteSpace(customer.Notes)
                ? ""
                : customer.Notes.Replace(StringUtils.EnvNewLine, StringUtils.JoinNewLineSeparator);

            // Name fields are overwritten even when QuickBooks has them blank, so a cleared name
            // in QuickBooks clears it locally.
            contactLong.Contact.Prefix = customer.Title;
            contactLong.Contact.FirstName = customer.GivenName;
            contactLong.Contact.MiddleName = customer.MiddleName;
            contactLong.Contact.LastName = customer.FamilyName;
            contactLong.Contact.JobTitle = customer.Suffix;
            // When both first and last names are blank, the QuickBooks DisplayName becomes
            // FirstName, so the contact still shows a name. Example: blank given and family names
            // with DisplayName "Acme Ltd" give FirstName "Acme Ltd".
            if (string.IsNullOrWhiteSpace(contactLong.Contact.FirstName) && string.IsNullOrWhiteSpace(contactLong.Contact.LastName))
            {
                contactLong.Contact.FirstName = customer.DisplayName;
            }
            // A blank QuickBooks CompanyName leaves the contact's CompanyName as it was rather
            // than clearing it.
            if(!string.IsNullOrWhiteSpace(customer.CompanyName))
            {
                contactLong.CompanyName = customer.CompanyName;
            }

            // =============================================
            // Copy phoneNumber from Quickbooks Contact
            // =============================================
            var existDefault = contactLong.PhoneNumbers.Any(m => m.IsDefault);
            // existDefault tracks whether some phone already holds, or has been given, the default
            // flag, so at most one newly created number becomes default. Example: with no stored
            // phones and QuickBooks primary and fax set, the primary is created as default,
            // existDefault becomes true, and the fax is created non-default.
            var phone = customer.PrimaryPhone?.FreeFormNumber;
            // Each QuickBooks phone slot maps to one local label: primary to BusinessLabel,
            // alternate to HomeLabel, mobile to MobileLabel and fax to FaxLabel. A filled slot
            // updates or creates the number, and an empty slot removes the number with that label.
            if (!string.IsNullOrWhiteSpace(phone))
            {
                var findPhone = contactLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
                if (findPhone != null)
                {
                    // Passing the number's own IsDefault keeps its current default flag while its
                    // digits are replaced by the QuickBooks value.
                    AssignPhoneNumber(ref findPhone, phone, SyncConstant.PhoneType.BusinessLabel, findPhone.IsDefault);
                    // The flag is OR-ed, so a default held by another stored number is kept and no
                    // later new number is made default as well.
                    existDefault |= findPhone.IsDefault; 
                }
                else
                {
                    // With no BusinessLabel number, an existing number with the same parsed digits
                    // is relabelled instead of duplicated. Its default flag is left as it was.
                    var findPhoneExist = FindPhoneByFreeFormNumber(contactLong.PhoneNumbers, phone);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.BusinessLabel;
                    }
                    else
                    {
                        // A new number becomes default only when no stored number was default
                        // before it.
                        findPhoneExist = CreatePhoneNumber(phone, SyncConstant.PhoneType.BusinessLabel, !existDefault);
                        contactLong.PhoneNumbers.Add(findPhoneExist);
                    }
                    // existDefault turns true even when the relabelled number was not default, so
                    // later new numbers are created non-default. The default pass near the end
                    // then promotes the first number if none is flagged.
                    existDefault = true;
                }
            }
            else
            {
                // A blank primary in QuickBooks deletes the first local number carrying
                // BusinessLabel. Only that one is removed, even if several carry the label.
                var findPhoneExist = contactLong.PhoneNumbers.FirstOrDefault(p => StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
                if (findPhoneExist != null)
                {
                    contactLong.PhoneNumbers.Remove(findPhoneExist);
                }
            }

            // The alternate phone follows the same update, relabel, create or remove pattern as
            // the primary, keyed on HomeLabel.
            var altPhone = customer.AlternatePhone?.FreeFormNumber;
            if (!string.IsNullOrWhiteSpace(altPhone))
            {
                var findAltPhone = contactLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
                if (findAltPhone != null)
                {
                    AssignPhoneNumber(ref findAltPhone, altPhone, SyncConstant.PhoneType.HomeLabel, findAltPhone.IsDefault);
                    // As for the primary phone, the flag is OR-ed, so an earlier default is kept.
                    existDefault |= findAltPhone.IsDefault;
                }
                else
                {
                    var findPhoneExist = FindPhoneByFreeFormNumber(contactLong.PhoneNumbers, altPhone);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.HomeLabel;
                    }
                    else
                    {
                        findPhoneExist = CreatePhoneNumber(altPhone, SyncConstant.PhoneType.HomeLabel, !existDefault);
                        contactLong.PhoneNumbers.Add(findPhoneExist);
                    }
                    existDefault = true;
                }
            }
            else
            {
                var findAltPhone = contactLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
                if (findAltPhone != null)
                {
                    contactLong.PhoneNumbers.Remove(findAltPhone);
                }
            }

            // Mobile is imported only for QuickBooks Online. For desktop, mobile-labelled local
            // numbers are neither updated nor removed, because the export never sends a desktop
            // mobile number.
            if (!isQuickBooksDesktop)
            {
                var mobile = customer.Mobile?.FreeFormNumber;
                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    var findMobile = contactLong.PhoneNumbers.FirstOrDefault(p =>
                        StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                    if (findMobile != null)
                    {
                        AssignPhoneNumber(ref findMobile, mobile, SyncConstant.PhoneType.MobileLabel, findMobile.IsDefault);
                        existDefault |= findMobile.IsDefault;
                    }
                    else
                    {
                        var findPhoneExist = FindPhoneByFreeFormNumber(contactLong.PhoneNumbers, mobile);
                        if (findPhoneExist != null)
                        {
                            findPhoneExist.Label = SyncConstant.PhoneType.MobileLabel;
                        }
                        else
                        {
                            findPhoneExist = CreatePhoneNumber(mobile, SyncConstant.PhoneType.MobileLabel, !existDefault);
                            // Only mobile numbers created here are marked SMS-capable. An existing
                            // number relabelled as mobile keeps its current IsSupportSMS value.
                            findPhoneExist.IsSupportSMS = true;
                            contactLong.PhoneNumbers.Add(findPhoneExist);
                        }
                        existDefault = true;
                    }
                }
                else
                {
                    var findMobile = contactLong.PhoneNumbers.FirstOrDefault(p =>
                        StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                    if (findMobile != null)
                    {
                        contactLong.PhoneNumbers.Remove(findMobile);
                    }
                }
            }

            // Fax follows the same pattern but never changes existDefault, because no slot is
            // processed after it.
            var fax = customer.Fax?.FreeFormNumber;
            if (!string.IsNullOrWhiteSpace(fax))
            {
                var findFax = contactLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
                if (findFax != null)
                {
                    AssignPhoneNumber(ref findFax, fax, SyncConstant.PhoneType.FaxLabel, findFax.IsDefault);
                }
                else
                {
                    var findPhoneExist = FindPhoneByFreeFormNumber(contactLong.PhoneNumbers, fax);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.FaxLabel;
                    }
                    else
                    {
                        // A new fax becomes default only when no earlier number holds or received
                        // the default flag.
                        findPhoneExist = CreatePhoneNumber(fax, SyncConstant.PhoneType.FaxLabel, !existDefault);
                        contactLong.PhoneNumbers.Add(findPhoneExist);
                    }
                }
            }
            else
            {
                var findFax = contactLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
                if (findFax != null)
                {
                    contactLong.PhoneNumbers.Remove(findFax);
                }
            }

            // ============================================
            // Copy email from Quickbooks Contact
            // ============================================
            var emailObject = customer.PrimaryEmailAddr;

            // A non-blank QuickBooks email overwrites the local default email, or creates a
            // PersonalLabel default. A blank one leaves local emails untouched, so emails are
            // never deleted here.
            if (!string.IsNullOrWhiteSpace(emailObject?.Address))
            {
                var email = contactLong.EmailAddresses.FirstOrDefault(p => p.IsDefault);
                if (email == null)
                {
                    email = new Property.EmailAddress() {IsDefault = true, Label = SyncConstant.EmailType.PersonalLabel};
                    contactLong.EmailAddresses.Add(email);
                }
                email.Email = customer.PrimaryEmailAddr?.Address;
            }

            // The homepage is always overwritten, and a missing or blank QuickBooks URI clears it.
            contactLong.Contact.Homepage = !string.IsNullOrWhiteSpace(customer.WebAddr?.URI) ? customer.WebAddr?.URI : "";
            // ===============================
            // set default contact info
            // ===============================
            if (contactLong.PostAddresses.Count > 0)
            {
                // If no address is flagged default, for example when only a shipping address was
                // imported, the first address in the list becomes default.
                if (!contactLong.PostAddresses.Any(m => m.IsDefault))
                {
                    contactLong.PostAddresses[0].IsDefault = true;
                }
            }
            if (contactLong.EmailAddresses.Count > 0)
            {
                if (!contactLong.EmailAddresses.Any(m => m.IsDefault))
                {
                    contactLong.EmailAddresses[0].IsDefault = true;
                }
            }
            if (contactLong.PhoneNumbers.Count > 0)
            {
                // This guarantees exactly one default phone when none is flagged, for instance
                // after a relabel set existDefault without making any number default.
                if (!contactLong.PhoneNumbers.Any(m => m.IsDefault))
                {
                    contactLong.PhoneNumbers[0].IsDefault = true;
                }
            }

            // ===============================
            // set modified by admin interface
            // ===============================
            contactLong.Contact.ModifiedBy = ownerId;
            // ModifiedOn uses the injected clock's UTC time, not the QuickBooks timestamp, so it
            // records the import time.
            contactLong.Contact.ModifiedOn = _dateTime.UtcNow;

            // ===============================
            // Copy the custom mapping fields
            // ===============================
            var contactMetas = _contactMetaService.LoadAll();
            // The inbound mapping uses the same InfoFloInfo mapping rows as the export, with the
            // reading and writing delegates reversed, so a field maps to the same metadata entry
            // both ways.
            foreach (var quickBooksCustomerMapping in _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.InfoFloInfo).ToList())
            {
                // Note: use the same metadata to convert data
                var quickBooksCustomMappingFieldService = _customMappingFieldServiceFactory.CreateCustomMappingFieldService(null,
                    (entity, property) =>
                    {
                        // The QuickBooks custom field is found by name, and a missing list or
                        // field yields null as the value.
                        var customField = quickBooksCustomer.CustomFields?.FirstOrDefault(e => StringUtils.EqualsInvariant(e.Name, property.FieldName));
                        return customField?.Value;
                    },
                    (entity, property, value) =>
                    {
                        // An unmatched field name is skipped silently. SingleOrDefault still
                        // throws if two metadata descriptions match the name, ignoring case.
                        ContactMeta meta = contactMetas.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (meta == null) return;
                        else
                        {
                            // A multiple-choice field is stored as a one-element list, mirroring
                            // the export, which sends only the first choice. A null value stores
                            // null rather than an empty list.
                            if (meta.DataType == DataType.MultipleChoice)
                            {
                                if (value != null)
                                {
                                    IList<string> valueList = new List<string>();
                                    valueList.Add(value.ToString());
                                    // Writing through the indexer sets the entry for meta.Name, so
                                    // a value imported earlier for the same field is replaced
                                    // rather than added to.
                                    contactLong.Extension.Extensions[meta.Name] = valueList;
                                }
                                else
                                {
                                    contactLong.Extension.Extensions[meta.Name] = null;
                                }
                            }
                            else
                                contactLong.Extension.Extensions[meta.Name] = value;
                        }
                    },
                    null);

                // The translation receives the Intuit entity and the Contact entity. The delegates
                // above close over contactLong and quickBooksCustomer for the extension and
                // custom-field data.
                quickBooksCustomMappingFieldService.TranslateFromExternalToInfoFlo(customer, contactLong.Contact, quickBooksCustomerMapping);
            }

            return contactLong;
        }

        /// <summary>
        /// Merges a QuickBooks customer into a local company. It follows the same steps and
        /// defaulting rules as ConvertQuickBooksToInfoFloContact, minus the person-name fields.
        /// CompanyName is required: a blank one throws an ApplicationException after the addresses
        /// and comment have already been written to the given companyLong.
        /// </summary>
        internal CompanyLong ConvertQuickBooksToInfoFloCompany(QuickBooksCustomer quickBooksCustomer, bool isQuickBooksDesktop, CompanyLong companyLong = null)
        {
            if (quickBooksCustomer?.Entity == null)
            {
                const string message = "Cannot convert to InfoFlo object as there is no QuickBooks Customer.";
                Logger.LogError($"{GetType().Name}. {message}");
                throw new ApplicationException(message);
            }

            // The context header's user Id becomes OwnerId, CreatedBy and ModifiedBy of the
            // company.
            var ownerId = ContextHeader.GetHeader<Guid>(ContextHeader.InfoFloUserId);

            // A new company takes CreatedOn from the QuickBooks Timestamp, as for new contacts.
            if (companyLong == null)
            {
                companyLong = new CompanyLong
                {
                    Company = new Entity.Company { OwnerId = ownerId, CreatedOn = quickBooksCustomer.Timestamp, CreatedBy = ownerId },
                    OwnerEntity = new Object.Entity(EntityType.Contact, ownerId),
                };
            }

            if (companyLong.PostAddresses == null)
            {
                companyLong.PostAddresses = new List<PostAddress>();
            }

            if (companyLong.EmailAddresses == null)
            {
                companyLong.EmailAddresses = new List<Property.EmailAddress>();
            }
            if (companyLong.PhoneNumbers == null)
            {
                companyLong.PhoneNumbers = new List<Property.PhoneNumber>();
            }
            if (companyLong.Extension == null)
            {
                companyLong.Extension = new CompanyExtension();
            }

            if (companyLong.BusinessEntities == null)
            {
                companyLong.BusinessEntities = new List<Object.Entity>();
            }

            var customer = quickBooksCustomer.Entity;

            // ============================================
            // Copy address info from Quickbooks Customer
            // ============================================

            if (ExistAnyInfo(customer.BillAddr))
            {
                var address = companyLong.PostAddresses.FirstOrDefault(p => p.IsDefault);
                if (address == null)
                {
                    address = new PostAddress() {IsDefault = true, Label = SyncConstant.AddressType.MainLabel};
                    companyLong.PostAddresses.Add(address);
                }
                address.Street1 = customer.BillAddr.Line1;
                address.Street2 = customer.BillAddr.Line2;
                address.Street3 = customer.BillAddr.Line3;
                address.Street4 = customer.BillAddr.Line4;
                address.City = customer.BillAddr.City;
                address.Country = customer.BillAddr.Country;
                address.Region = customer.BillAddr.CountrySubDivisionCode;
                address.Zip = customer.BillAddr.PostalCode;
            }

            if (ExistAnyInfo(customer.ShipAddr))
            {
                var address = companyLong.PostAddresses.FirstOrDefault(p => !p.IsDefault);
                if (address == null)
                {
                    address = new PostAddress() {Label = SyncConstant.AddressType.DeliveryLabel};
                    companyLong.PostAddresses.Add(address);
                }
                address.Street1 = customer.ShipAddr.Line1;
                address.Street2 = customer.ShipAddr.Line2;
                address.Street3 = customer.ShipAddr.Line3;
                address.Street4 = customer.ShipAddr.Line4;
                address.City = customer.ShipAddr.City;
                address.Country = customer.ShipAddr.Country;
                address.Region = customer.ShipAddr.CountrySubDivisionCode;
                address.Zip = customer.ShipAddr.PostalCode;
            }

            companyLong.Company.Comment = string.IsNullOrWhiteSpace(customer.Notes)
                ? ""
                : customer.Notes.Replace(StringUtils.EnvNewLine, StringUtils.JoinNewLineSeparator);

            // CompanyName is overwritten from QuickBooks before being validated, so a blank value
            // is stored on the object even though the method then throws.
            companyLong.Company.CompanyName = customer.CompanyName;
            // The error log includes DisplayName so the QuickBooks record that lacks a company
            // name can be identified.
            if (string.IsNullOrWhiteSpace(companyLong.Company.CompanyName))
            {
                const string message = "Cannot convert to InfoFlo object as there is no QuickBooks Customer.CompanyName.";
                Logger.LogError($"{GetType().Name}. {message}. Display name: {customer.DisplayName}");
                throw new ApplicationException(message);
            }

            // =============================================
            // Copy phoneNumber from Quickbooks Customer
            // =============================================
            var existDefault = companyLong.PhoneNumbers.Any(m => m.IsDefault);
            // Phone slots go through the same existDefault bookkeeping as the contact import.
            // Example: stored numbers include a default Home number and QuickBooks sends a new
            // primary, which is created non-default because existDefault starts true.
            var phone = customer.PrimaryPhone?.FreeFormNumber;
            if (!string.IsNullOrWhiteSpace(phone))
            {
                var findPhone = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
                if (findPhone != null)
                {
                    AssignPhoneNumber(ref findPhone, phone, SyncConstant.PhoneType.BusinessLabel, findPhone.IsDefault);
                    existDefault |= findPhone.IsDefault;
                }
                else
                {
                    var findPhoneExist = FindPhoneByFreeFormNumber(companyLong.PhoneNumbers, phone);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.BusinessLabel;
                    }
                    else
                    {
                        findPhoneExist = CreatePhoneNumber(phone, SyncConstant.PhoneType.BusinessLabel, !existDefault);
                        companyLong.PhoneNumbers.Add(findPhoneExist);
                    }
                    existDefault = true;
                }
            }
            else
            {
                var findPhone = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.BusinessLabel, p.Label?.Trim()));
                if (findPhone != null)
                {
                    companyLong.PhoneNumbers.Remove(findPhone);
                }
            }

            var altPhone = customer.AlternatePhone?.FreeFormNumber;
            if (!string.IsNullOrWhiteSpace(altPhone))
            {
                var findAltPhone = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
                if (findAltPhone != null)
                {
                    AssignPhoneNumber(ref findAltPhone, altPhone, SyncConstant.PhoneType.HomeLabel, findAltPhone.IsDefault);
                    existDefault |= findAltPhone.IsDefault;
                }
                else
                {
                    var findPhoneExist = FindPhoneByFreeFormNumber(companyLong.PhoneNumbers, altPhone);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.HomeLabel;
                    }
                    else
                    {
                        findPhoneExist = CreatePhoneNumber(altPhone, SyncConstant.PhoneType.HomeLabel, !existDefault);
                        companyLong.PhoneNumbers.Add(findPhoneExist);
                    }
                    existDefault = true;
                }
            }
            else
            {
                var findAltPhone = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.HomeLabel, p.Label?.Trim()));
                if (findAltPhone != null)
                {
                    companyLong.PhoneNumbers.Remove(findAltPhone);
                }
            }

            // On desktop, company mobile numbers are left unchanged in both directions, matching
            // the export, which clears mobile for desktop.
            if (!isQuickBooksDesktop)
            {
                var mobile = customer.Mobile?.FreeFormNumber;
                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    var findMobile = companyLong.PhoneNumbers.FirstOrDefault(p =>
                        StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                    if (findMobile != null)
                    {
                        AssignPhoneNumber(ref findMobile, mobile, SyncConstant.PhoneType.MobileLabel, findMobile.IsDefault);
                        existDefault |= findMobile.IsDefault;
                    }
                    else
                    {
                        var findPhoneExist = FindPhoneByFreeFormNumber(companyLong.PhoneNumbers, mobile);
                        if (findPhoneExist != null)
                        {
                            findPhoneExist.Label = SyncConstant.PhoneType.MobileLabel;
                        }
                        else
                        {
                            findPhoneExist = CreatePhoneNumber(mobile, SyncConstant.PhoneType.MobileLabel, !existDefault);
                            findPhoneExist.IsSupportSMS = true;
                            companyLong.PhoneNumbers.Add(findPhoneExist);
                        }
                        existDefault = true;
                    }
                }
                else
                {
                    var findMobile = companyLong.PhoneNumbers.FirstOrDefault(p =>
                        StringUtils.EqualsInvariant(SyncConstant.PhoneType.MobileLabel, p.Label?.Trim()));
                    if (findMobile != null)
                    {
                        companyLong.PhoneNumbers.Remove(findMobile);
                    }
                }
            }

            // The fax update does not touch existDefault, and a blank QuickBooks fax removes the
            // first FaxLabel number.
            var fax = customer.Fax?.FreeFormNumber;
            if (!string.IsNullOrWhiteSpace(fax))
            {
                var findFax = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
                if (findFax != null)
                {
                    AssignPhoneNumber(ref findFax, fax, SyncConstant.PhoneType.FaxLabel, findFax.IsDefault);
                }
                else
                {
                    var findPhoneExist = FindPhoneByFreeFormNumber(companyLong.PhoneNumbers, fax);
                    if (findPhoneExist != null)
                    {
                        findPhoneExist.Label = SyncConstant.PhoneType.FaxLabel;
                    }
                    else
                    {
                        findPhoneExist = CreatePhoneNumber(fax, SyncConstant.PhoneType.FaxLabel, !existDefault);
                        companyLong.PhoneNumbers.Add(findPhoneExist);
                    }
                }
            }
            else
            {
                var findFax = companyLong.PhoneNumbers.FirstOrDefault(p =>
                    StringUtils.EqualsInvariant(SyncConstant.PhoneType.FaxLabel, p.Label?.Trim()));
                if (findFax != null)
                {
                    companyLong.PhoneNumbers.Remove(findFax);
                }
            }

            // ============================================
            // Copy email from Quickbooks Customer
            // ============================================
            var emailObject = customer.PrimaryEmailAddr;

            // Only a non-blank QuickBooks email updates or creates the default email, and stored
            // emails are never removed.
            if (!string.IsNullOrWhiteSpace(emailObject?.Address))
            {
                var email = companyLong.EmailAddresses.FirstOrDefault(p => p.IsDefault);
                if (email == null)
                {
                    email = new Property.EmailAddress() {IsDefault = true, Label = SyncConstant.EmailType.PersonalLabel};
                    companyLong.EmailAddresses.Add(email);
                }
                email.Email = customer.PrimaryEmailAddr?.Address;
            }

            companyLong.Company.Homepage = !string.IsNullOrWhiteSpace(customer.WebAddr?.URI) ? customer.WebAddr?.URI : "";
            // ===============================
            // set default contact info
            // ===============================
            if (companyLong.PostAddresses.Count > 0)
            {
                if (!companyLong.PostAddresses.Any(m => m.IsDefault))
                {
                    companyLong.PostAddresses[0].IsDefault = true;
                }
            }
            if (companyLong.EmailAddresses.Count > 0)
            {
                if (!companyLong.EmailAddresses.Any(m => m.IsDefault))
                {
                    companyLong.EmailAddresses[0].IsDefault = true;
                }
            }
            // If none of the company's phones is default after the merge, the first in list order
            // is promoted.
            if (companyLong.PhoneNumbers.Count > 0)
            {
                if (!companyLong.PhoneNumbers.Any(m => m.IsDefault))
                {
                    companyLong.PhoneNumbers[0].IsDefault = true;
                }
            }

            // ===============================
            // set modified by admin interface
            // ===============================
            companyLong.Company.ModifiedBy = ownerId;
            // Stamping ModifiedOn with the local UTC time marks the company as changed at import
            // time, whatever the QuickBooks timestamp says.
            companyLong.Company.ModifiedOn = _dateTime.UtcNow;

            // ===============================
            // Copy the custom mapping fields
            // ===============================
            var companyMetas = _companyMetaService.LoadAll();
            // Company custom fields go through CompanyMeta entries. A QuickBooks value is read by
            // field name and written into the company extension keyed by the metadata Name.
            foreach (var quickBooksCustomerMapping in _quickBooksCustomerMappingDao.Get().Where(m => m.MappingType == CustomerMappingType.InfoFloInfo).ToList())
            {
                // Note: use the same metadata to convert data
                var quickBooksCustomMappingFieldService = _customMappingFieldServiceFactory.CreateCustomMappingFieldService(null,
                    (entity, property) =>
                    {
                        var customField = quickBooksCustomer.CustomFields?.FirstOrDefault(e => StringUtils.EqualsInvariant(e.Name, property.FieldName));
                        return customField?.Value;
                    },
                    (entity, property, value) =>
                    {
                        // Matching ignores case under the current culture. Two CompanyMeta entries
                        // with the same description make SingleOrDefault throw, and an unmatched
                        // name is skipped.
                        CompanyMeta meta = companyMetas.SingleOrDefault(e => string.Equals(e.Description, property.FieldName, StringComparison.CurrentCultureIgnoreCase));
                        if (meta == null) return;
                        else
                        {
                            if (meta.DataType == DataType.MultipleChoice)
                            {
                                if(value != null)
                                {
                                    IList<string> valueList = new List<string>();
                                    valueList.Add(value.ToString());
                                    companyLong.Extension.Extensions[meta.Name] = valueList;
                                }
                                else
                                {
                                    companyLong.Extension.Extensions[meta.Name] = null;
                                }
                            }
                            else
                                companyLong.Extension.Extensions[meta.Name] = value;
                        }
                    },
                    null);

                // Translation runs once per mapping row. If several rows name the same field, the
                // last one processed leaves its value in the extension.
                quickBooksCustomMappingFieldService.TranslateFromExternalToInfoFlo(customer, companyLong.Company, quickBooksCustomerMapping);
            }

            // Like the other converters, the result is the instance passed in when one was given,
            // updated in place.
            return companyLong;
        }

        #endregion
    }
}
