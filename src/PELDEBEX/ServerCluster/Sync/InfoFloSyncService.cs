/*
 * Copies customer records from an external sync source into the company store. Each QBSyncEntity
 * becomes a company with e-mail, post address, phone and custom-field data, read through the
 * configured key mappings. An InfoFloHeader row links the entity's Id to the stored company.
 * SetConfig must run first, because the mappings, the user id and the category list all come from
 * the config it stores. Insert builds a new company and header; Update reads the company a header
 * names, replaces or merges each contact kind by its UpdateMode, then inserts or updates the
 * header. Failures are logged and appended to a shared error text instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Common.Sync;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Library.CommonLibrary;
using log4net;

namespace PELDEBEX.ServerCluster.Sync
{
    /// <summary>
    /// Derives from MarshalByRefObject, so a caller in another application domain works on this one
    /// instance through a proxy, and the accumulated errors stay with that instance.
    /// </summary>
    public class InfoFloSyncService : MarshalByRefObject, IInfoFloSyncService, IDisposable
    {
        /// <summary>
        /// Holds the mappings, update modes, categories and phone suffixes; every helper that
        /// builds contact data reads it, so it is null until SetConfig is called.
        /// </summary>
        private InfoFloSyncServiceConfig config;

        /// <summary>
        /// Grows with one timestamped line per failed call and is never cleared here, so GetErrors
        /// returns every failure since construction.
        /// </summary>
        private readonly StringBuilder errors;

        private readonly ILog log;

        /// <summary>
        /// Becomes the owner of inserted companies and the user whose known senders are checked for
        /// e-mail addresses; it stays Guid.Empty until SetConfig runs.
        /// </summary>
        private Guid myUserId = Guid.Empty;
    
        public InfoFloSyncService()
        {
            log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            errors = new StringBuilder();
        }
        
        public void Dispose()
        {
        }

        /// <summary>
        /// Callers learn of failures only through this text, since Insert, Update and GetHeaderList
        /// catch their exceptions.
        /// </summary>
        public string GetErrors()
        {
            return errors.ToString();
        }

        public void SetConfig(InfoFloSyncServiceConfig config)
        {
            this.config = config;
            // The user id is copied out once here, so a later change to config.UserId on the same
            // config object is not seen.
            this.myUserId = this.config.UserId;
        }
        
        /// <summary>
        /// Reads the headers of every company linked for the given user; on any exception it logs,
        /// records the error and returns an empty list, so callers can still iterate.
        /// </summary>
        public IList<InfoFloHeader> GetHeaderList(Guid userId, DateTime from)
        {
            try
            {
                using (var access = Database.Access.NewAccess(ConnectionStringType.HttpContext))
                {
                    return CompanyHeaderOps.LoadAll(access, userId);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to GetHeaderList", ex);
                // The timestamp uses the invariant culture, so the error text looks the same on
                // any server locale.
                errors.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + " : Failed to GetHeaderList because: " + ex);
                return new List<InfoFloHeader>();
            }
        }

        public IObjectBase Load(Guid objectId)
        {
            return null;
        }
        
        public void Insert(QBSyncEntity obj)
        {
            try
            {
                using (Database.Access access = Access.NewAccess(ConnectionStringType.HttpContext))
                {
                    // The customer name is trimmed, so a source name such as " Acme " is stored as
                    // "Acme".
                    var nw = new Entity.Company()
                    {
                        OwnerId = this.myUserId,
                        CompanyName = obj.CustomerName.Trim(),
                        CreatedOn = DateTime.Now
                    };

                    var nwCompanyLong = new CompanyLong();
                    nwCompanyLong.Company = nw;
                    nwCompanyLong.OwnerEntity = new EntityBase(EntityType.User, myUserId);
                    
                    // Email Addresses
                    List<EmailAddress> emails = GetEmails(access, obj);
                    if(emails != null && emails.Count > 0)
                    {
                        // The first e-mail returned, slot 1 when present, becomes the default.
                        emails[0].IsDefault = true;
                        nwCompanyLong.EmailAddresses = emails;    
                    }

                    // Post Addresses
                    List<PostAddress> addresses = GetPostAddresses(obj);
                    if (addresses != null && addresses.Any())
                    {
                        nwCompanyLong.PostAddresses = addresses;
                        nwCompanyLong.PostAddresses.First().IsDefault = true;
                    }

                    // Phone Numbers
                    List<PhoneNumber> phones = GetPhoneNumbers(obj);
                    if(phones != null && phones.Any())
                    {
                        nwCompanyLong.PhoneNumbers = phones;
                        nwCompanyLong.PhoneNumbers.First().IsDefault = true; 
                    }

                    // Setup our extensions
                    nwCompanyLong.CompanyMetas = ExtensionDaoFactory.CompanyMetas;
                    // Every company meta gets a key in the extension even when it is unmapped, and
                    // unmapped keys hold null.
                    nwCompanyLong.Extension = CreateCompanyExtension(ExtensionDaoFactory.CompanyMetas, obj);

                    nwCompanyLong.BusinessEntities = new List<EntityBase>();
                    // Each configured category becomes a Branch entity on the company, so the new
                    // company is filed under all of them.
                    foreach (var categoryId in this.config.CompanyCategories)
                    {
                        nwCompanyLong.BusinessEntities.Add(new EntityBase(EntityType.Branch, categoryId));
                    }

                    // Lets actually insert this thing
                    Guid id = CompanyOps.Insert(access, nwCompanyLong);

                    // to make sure the CompanyId in the header != null, we have to do this here
                    // otherwise we can just set the CompanyId and then "upsert()"
                    InfoFloHeader header = new InfoFloHeader();
                    header.QBEntryId = obj.Id;
                    header.CompanyId = id;
                    header.CompanyName = nwCompanyLong.Company.CompanyName;
                    // LastModified and LastSync both take the creation time, while
                    // LastSyncExternal keeps the source's own modification time for later
                    // comparisons.
                    header.LastModified = nw.CreatedOn;
                    header.LastSync = nw.CreatedOn;
                    header.LastSyncExternal = obj.ModifiedOn;
                    header.IsDeleted = false;
                    EntityDao<InfoFloHeader>.Insert(access, header);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to Insert", ex);
                // The exception is swallowed, so a failure part way through leaves no header;
                // whether the company row was already written depends on where the exception was
                // thrown.
                errors.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + " : Insert Failed, " + ex);
            }
        }

        public void Update(QBSyncEntity obj, InfoFloHeader oldHeader)
        {
            try
            {
                // A missing header or entity ends the call quietly, with no error recorded.
                if (oldHeader == null || obj == null) return;

                using (var access = Database.Access.NewAccess(ConnectionStringType.HttpContext))
                {
                    // The header's CompanyId picks which stored company is overwritten.
                    CompanyLong cLong = CompanyOps.Read(access, oldHeader.CompanyId);
                    cLong.Company.CompanyName = obj.CustomerName.Trim();

                    // Emails
                    if (this.config.EmailAction == UpdateMode.Auto)
                    {
                        // The company's own stored addresses are kept in the new list.
                        var emails = GetEmails(access, obj, cLong.EmailAddresses);
                        if (emails != null && emails.Count > 0)
                        {
                            cLong.EmailAddresses = emails;
                            cLong.EmailAddresses[0].IsDefault = true;
                        }
                    }
                    else if (this.config.EmailAction == UpdateMode.AppendRemove)
                    {
                        // In this mode the new e-mails are appended after the stored ones, so when
                        // none is default the first stored address, not a new one, becomes the
                        // default.
                        var emails = GetEmails(access, obj);
                        if (emails != null && emails.Count > 0)
                        {
                            foreach (var ea in emails)
                                cLong.EmailAddresses.Add(ea);
                            if (!cLong.EmailAddresses.Any(ea => ea.IsDefault))
                                cLong.EmailAddresses.First().IsDefault = true;
                        }
                    }

                    if (this.config.AddressAction == UpdateMode.Auto)
                    {
                        var addresses = GetPostAddresses(obj);
                        if (addresses != null && addresses.Any())
                        {
                            cLong.PostAddresses = addresses;
                            cLong.PostAddresses.First().IsDefault = true;
                        }
                    }
                    else if (this.config.AddressAction == UpdateMode.AppendRemove)
                    {
                        var addresses = GetPostAddresses(obj);
                        if (addresses != null && addresses.Any())
                        {
                            // New addresses come first and the existing ones after, so when none
                            // is marked default, the first new address becomes the default. An
                            // address already stored is not added again.
                            addresses.RemoveAll(a => cLong.PostAddresses.Any(p => p.Street == a.Street && p.Additional == a.Additional && p.City == a.City
                                && p.Province == a.Province && p.PostalCode == a.PostalCode && p.Country == a.Country));
                            addresses.AddRange(cLong.PostAddresses);
                            if (!addresses.Any(p => p.IsDefault))
                                addresses.First().IsDefault = true;
                            cLong.PostAddresses = addresses;
                        }
                    }

                    if (this.config.PhoneAction == UpdateMode.Auto)
                    {
                        var numbers = GetPhoneNumbers(obj);
                        if (numbers != null && numbers.Any())
                        {
                            cLong.PhoneNumbers = numbers;
                            // Deal with NOT setting the IsDefault field
                            cLong.PhoneNumbers.First().IsDefault = true;
                        }
                    }
                    else if (this.config.PhoneAction == UpdateMode.AppendRemove)
                    {
                        // on phone numbers there is actually not a whole lot we could do other than this
                        var numbers = GetPhoneNumbers(obj);
                        if (numbers != null && numbers.Any())
                        {
                            // Same order as for addresses: the new numbers go ahead of the stored
                            // ones, so the default falls to a new number only when no stored one
                            // has it. A number already stored is not added again.
                            numbers.RemoveAll(n => cLong.PhoneNumbers.Any(p => p.CountryCode == n.CountryCode && p.AreaCode == n.AreaCode
                                && p.Number == n.Number && p.Extension == n.Extension));
                            numbers.AddRange(cLong.PhoneNumbers);
                            if(!numbers.Any(p => p.IsDefault))
                                numbers.First().IsDefault = true;
                            cLong.PhoneNumbers = numbers;
                        }
                    }

                    // Only custom fields whose new value is non-null overwrite stored ones. A
                    // mapped text field whose source values are all null still yields an empty
                    // string, which is not null, so it clears the stored value. Unmapped and
                    // non-text metas stay null and leave existing values alone.
                    if (this.config.UpdateCustomFields)
                    {
                        cLong.CompanyMetas = ExtensionDaoFactory.CompanyMetas;

                        // I cant imagine a case where we would WANT to replace the whole dictionary, since we cant remove
                        // an item from a different company. Thus, we do not check this.config for an UpdateMode
                        CompanyExtension ec = this.CreateCompanyExtension(ExtensionDaoFactory.CompanyMetas, obj);
                        // When the company has no extension yet, the new custom values are not
                        // stored at all.
                        if (cLong.Extension != null)
                        {
                            foreach (var e in ec.Extensions)
                            {
                                if (e.Value != null)
                                    cLong.Extension.Extensions[e.Key] = e.Value;
                            }
                        }
                    }

                    // Lets finally get it saved
                    CompanyOps.Update(access, cLong);

                    // Category links are only added, never removed, so a category dropped from the
                    // config stays linked to companies that already have it.
                    foreach (var categoryId in this.config.CompanyCategories)
                    {
                        if (!EntityRelationOps.Contains(access, EntityType.Branch, categoryId, EntityType.Company, cLong.Company.Id, EntityRelationType.Primary))
                            EntityRelationOps.Insert(access, EntityType.Branch, categoryId, EntityType.Company, cLong.Company.Id, EntityRelationType.Primary);   
                    }

                    // update the header
                    bool isNewHeader = string.IsNullOrEmpty(oldHeader.QBEntryId);
                    oldHeader.QBEntryId = obj.Id;
                    oldHeader.CompanyId = cLong.Company.Id;
                    oldHeader.CompanyName = cLong.Company.CompanyName;
                    // The header times come from the company as re-read after CompanyOps.Update,
                    // so they reflect the modification time set by that save.
                    oldHeader.LastModified = cLong.Company.ModifiedOn;
                    oldHeader.LastSync = cLong.Company.ModifiedOn;
                    oldHeader.LastSyncExternal = obj.ModifiedOn;
                    oldHeader.IsDeleted = false;

                    // it is possible for us to do an update on the item and end up needing to perform an insert on the header
                    if (isNewHeader)
                        EntityDao<InfoFloHeader>.Insert(access, oldHeader);
                    else
                        EntityDao<InfoFloHeader>.Update(access, oldHeader);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to Update", ex);
                // As in Insert, the catch leaves a company save without its header update when the
                // header write is what fails.
                errors.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + " : Update Failed, " + ex);
            }
        }

        // Get a custom company extension
        private CompanyExtension CreateCompanyExtension(IList<CompanyMeta> companyMetas, QBSyncEntity e)
        {
            if (e == null) return null;

            // Setup our extensions
            CompanyExtension extension = new CompanyExtension { Extensions = new Dictionary<string, object>() };
            foreach (CompanyMeta cm in companyMetas)
            {
                // Pre-filling every meta name with null keeps the dictionary's key set equal to
                // the metas, whichever fields are mapped.
                extension.Extensions[cm.Name] = null;
            }
            extension.IsRemoved = false;

            foreach (var mapping in this.config.Mappings)
            {
                // Only mapping keys prefixed "Custom_" feed custom fields. For example,
                // "Custom_Region" fills the meta named "Region". A name with no matching meta
                // makes First throw, which the calling Insert or Update catches and records.
                if (!mapping.Key.StartsWith("Custom_")) continue;
                var name = mapping.Key.Replace("Custom_", "");
                var t = companyMetas.First(cm => cm.Name == name).DataType;
                // Only SimpleText and LongText metas are filled, because GetMultipleMappings
                // always yields text.
                if (t == DataType.SimpleText || t == DataType.LongText)
                {
                    extension.Extensions[name] = GetMultipleMappings(e, mapping.Value);
                }
            }

            return extension;
        }

        /// <summary>
        /// Address slot 1 comes before slot 2, so slot 1 becomes the default wherever the caller
        /// marks the first entry; null means neither slot produced an address.
        /// </summary>
        private List<PostAddress> GetPostAddresses(QBSyncEntity e)
        {
            PostAddress pb = GetPostAddress(1, e);
            PostAddress sh = GetPostAddress(2, e);
            if (pb == null && sh == null)
                return null;

            List<PostAddress> pas;
            if (sh == null)
            {
                pas = new List<PostAddress>();
                pas.Add(pb);
            }
            else if (pb == null)
            {
                pas = new List<PostAddress>();
                pas.Add(sh);
            }
            else
            {
                pas = new List<PostAddress>();
                pas.Add(pb);
                pas.Add(sh);
            }

            return pas;
        }

        private string GetMultipleMappings(QBSyncEntity e, IEnumerable<string> mappings)
        {
            // Reads each mapped source field, drops null ones, trims the rest and joins them with
            // single spaces. For example, fields holding " 12 ", null and "Main St" give "12 Main
            // St". An entity or mapping list that is null gives an empty string.
            if (e == null || mappings == null) return string.Empty;
            List<string> vals = mappings.Where(m => e.Data[m] != null).Select(m => e.Data[m].ToString().Trim()).ToList();
            return string.Join(" ", vals).Trim();
        }

        private PostAddress GetPostAddress(int number, QBSyncEntity obj)
        {
            // For slot 1 the template is "Address1_KeyTemplate_{0}", so the part "City" is looked
            // up under "Address1_KeyTemplate_City".
            string keyTemplate = string.Format("Address{0}_KeyTemplate", number)+"_{0}";

            // dont bother checking if the Address_KeyTemplate exists, this field is ALWAYS checked
            if (!this.config.Mappings.ContainsKey(string.Format(keyTemplate, "Line1")) &&
                !this.config.Mappings.ContainsKey(string.Format(keyTemplate, "Line2")) &&
                !this.config.Mappings.ContainsKey(string.Format(keyTemplate, "City")) &&
                !this.config.Mappings.ContainsKey(string.Format(keyTemplate, "State")) &&
                !this.config.Mappings.ContainsKey(string.Format(keyTemplate, "PostalCode")) &&
                !this.config.Mappings.ContainsKey(string.Format(keyTemplate, "Country"))) return null;
            
            var pa = new PostAddress()
                {
                    Label = (this.config.Mappings[string.Format(keyTemplate, "Label")] == null) ? "Primary" :
                        this.config.Mappings[string.Format(keyTemplate, "Label")][0],
                    Street = (this.config.Mappings[string.Format(keyTemplate, "Line1")] == null) ? string.Empty :
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "Line1")]),
                    Additional = (this.config.Mappings[string.Format(keyTemplate, "Line2")] == null) ? string.Empty :
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "Line2")]),
                    City = (this.config.Mappings[string.Format(keyTemplate, "City")] == null) ? string.Empty :
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "City")]),
                    Province = (this.config.Mappings[string.Format(keyTemplate, "State")] == null) ? string.Empty :
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "State")]),
                    PostalCode = (this.config.Mappings[string.Format(keyTemplate, "PostalCode")] == null) ? string.Empty :
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "PostalCode")]),
                    Country = (this.config.Mappings[string.Format(keyTemplate, "Country")] == null) ? string.Empty : 
                        GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "Country")]),
                };

            // this object is assumed to be null if every portion of it is null
            if (string.IsNullOrEmpty(pa.Street) && string.IsNullOrEmpty(pa.Additional) && string.IsNullOrEmpty(pa.City) && 
                string.IsNullOrEmpty(pa.Province) && string.IsNullOrEmpty(pa.PostalCode) && string.IsNullOrEmpty(pa.Country) )
                return null;

            return pa;
        }

        private PhoneNumber GetPhoneNumber(int number, QBSyncEntity obj)
        {
            // Only the Number key decides whether the slot is configured at all; Label is read
            // regardless.
            string keyTemplate = string.Format("Phone{0}_KeyTemplate", number) + "_{0}";
            if(!this.config.Mappings.ContainsKey(string.Format(keyTemplate, "Number"))) return null;
        
            PhoneNumber phone = new PhoneNumber()
            {
                Label = (this.config.Mappings[string.Format(keyTemplate, "Label")] == null) ? "Primary" :
                    this.config.Mappings[string.Format(keyTemplate, "Label")][0],
            };

            // some phone, numbers actually have additional information in them that we need to parse
            string rawNumber = (this.config.Mappings[string.Format(keyTemplate, "Number")] == null) ? string.Empty :
                GetMultipleMappings(obj, this.config.Mappings[string.Format(keyTemplate, "Number")]).ToLowerInvariant();

            // The raw number was lowercased above, so only lowercase suffix keys can match. Each
            // suffix is stripped whether or not it matched, and the last matching one sets the
            // label. For example, with a suffix "fax" mapped to "Fax", "555-1234 fax" becomes
            // "555-1234" with label Fax.
            string keyPhoneLabel = string.Empty;
            foreach (Mapping<string, string> suffix in this.config.PhoneSuffixes)
            {
                if (rawNumber.Contains(suffix.Key))
                {
                    keyPhoneLabel = suffix.Value;
                }
                rawNumber = rawNumber.Replace(suffix.Key, "").Trim();
            }

            // if they specified a specific label start with add it
            if (!string.IsNullOrEmpty(keyPhoneLabel))
                phone.Label = keyPhoneLabel;

            // parse the phone based on the Raw Number
            string countryCode = null, areaCode = null, phoneNumber = null, extension = null;
            bool parsed = false;
            // The parser splits the cleaned text into country code, area code, number and
            // extension through the ref variables. The parsed flag it sets is not consulted here.
            Format.ParsePhoneNumber(rawNumber, 
                ref countryCode, ref areaCode, ref phoneNumber, ref extension, 
                ref parsed, false);
            phone.CountryCode = countryCode;
            phone.AreaCode = areaCode;
            phone.Number = phoneNumber;
            phone.Extension = extension;
            // A slot whose text yields no number part is dropped, so callers never receive a phone
            // without a number.
            if (string.IsNullOrEmpty(phone.Number)) return null;
            return phone;
        }

        private List<PhoneNumber> GetPhoneNumbers(QBSyncEntity e)
        {
            PhoneNumber bus = GetPhoneNumber(1, e);
            PhoneNumber fax = GetPhoneNumber(2, e);
            PhoneNumber altBus = GetPhoneNumber(3, e);
            List<PhoneNumber> numbers = new List<PhoneNumber>();
            
            // Slots are kept in 1, 2, 3 order, skipping empty ones, so the lowest filled slot
            // becomes the default in the callers; null means no slot produced a number.
            if (bus == null && fax == null && altBus == null)
                return null;

            if (bus != null)
                numbers.Add(bus);
            if (fax != null)
                numbers.Add(fax);
            if (altBus != null)
                numbers.Add(altBus);

            return numbers;
        }

        // handle email differs from mapping
        private EmailAddress GetEmailInternal(Database.Access access, int number, QBSyncEntity obj, IList<EmailAddress> storedEmails = null)
        {
            // For slot 1 the keys are "Email1_KeyTemplate_Address" and "Email1_KeyTemplate_Label".
            string keyAddress = string.Format("Email{0}_KeyTemplate_Address", number);
            string keyLabel = string.Format("Email{0}_KeyTemplate_Label", number);
            if (!this.config.Mappings.ContainsKey(keyAddress)) return null;

            EmailAddress eb = new EmailAddress()
            {
                Label = (this.config.Mappings[keyLabel] == null) ? "Primary" :
                    this.config.Mappings[keyLabel][0],
                Address = (this.config.Mappings[keyAddress] == null) ? string.Empty :
                    GetMultipleMappings(obj, this.config.Mappings[keyAddress]),
            };

            if (string.IsNullOrEmpty(eb.Address))
                return null;

            // An address already known as a sender for this user is left out, so the same e-mail
            // address is not attached to a second record; one of the given stored addresses is kept.
            EntityBase sender = EmailAddressOps.FindSenderFromEmailAddress(access, myUserId, eb.Address);
            // On Insert no stored list is passed, so any address already known as a sender is
            // dropped. On Update such an address survives only if the company already stores
            // exactly the same address text.
            if (sender != null && (storedEmails == null || !storedEmails.Any(ea => ea.Address == eb.Address)))
                return null;

            return eb;
        }

        private List<EmailAddress> GetEmails(Database.Access access, QBSyncEntity e, IList<EmailAddress> storedEmails = null)
        {
            // Slot 1 is listed before slot 2, and callers make the first entry the default; null
            // means neither slot produced an address.
            EmailAddress eb = GetEmailInternal(access, 1, e, storedEmails);
            EmailAddress sh = GetEmailInternal(access, 2, e, storedEmails);

            List<EmailAddress> eas = new List<EmailAddress>();

            if (eb == null && sh == null)
                return null;

            if (eb != null)
                eas.Add(eb);
            if (sh != null)
                eas.Add(sh);

            return eas;
        }
    }
}
