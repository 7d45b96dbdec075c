// Stand-in for the QuickBooks Online server: a local company store used by the stand-in SDK's DataService and
// QueryService. Layout under ServiceContext.LocalStoreRoot:
//   <root>/<RealmId>/                    the company; it exists only if this folder exists
//   <root>/<RealmId>/next-id             the last Id given, one sequence per company for every type
//   <root>/<RealmId>/<TypeName>/<Id>.json  one entity, written with JsonObjectSerializer's settings
// Only the server rules the sync code relies on are kept: Id, SyncToken and times are the server's; a stale
// SyncToken is refused; Customer and Item are made inactive on delete, other types are removed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intuit.Ipp.Core;
using Intuit.Ipp.Data;
using Intuit.Ipp.Exception;
using Intuit.Ipp.Utility;
using Newtonsoft.Json;

namespace Intuit.Ipp.LocalServer
{
    /// <summary>
    /// The entities of one company, kept as JSON files.
    /// </summary>
    internal sealed class CompanyStore
    {
        private static readonly object StoreLock = new object();

        private readonly string _companyFolder;

        public CompanyStore(ServiceContext serviceContext)
        {
            _companyFolder = Path.Combine(ServiceContext.LocalStoreRoot, serviceContext.RealmId);
        }

        public IntuitEntity Add(IntuitEntity entity)
        {
            lock (StoreLock)
            {
                CheckCompany();
                string idFile = Path.Combine(_companyFolder, "next-id");
                long id = File.Exists(idFile) ? long.Parse(File.ReadAllText(idFile)) + 1 : 1;
                File.WriteAllText(idFile, id.ToString());

                IntuitEntity added = Copy(entity, entity.GetType());
                DateTime now = DateTime.UtcNow;
                added.Id = id.ToString();
                added.SyncToken = "0";
                added.MetaData = new ModificationMetaData { CreateTime = now, LastUpdatedTime = now };
                return Write(added);
            }
        }

        public IntuitEntity Update(IntuitEntity entity)
        {
            lock (StoreLock)
            {
                IntuitEntity stored = ReadCurrent(entity);
                IntuitEntity updated = Copy(entity, entity.GetType());
                updated.MetaData = stored.MetaData;
                return Write(Bump(updated));
            }
        }

        public void Delete(IntuitEntity entity)
        {
            lock (StoreLock)
            {
                IntuitEntity stored = ReadCurrent(entity);
                switch (stored)
                {
                    case Customer customer:
                        customer.Active = false;
                        customer.ActiveSpecified = true;
                        Write(Bump(customer));
                        break;
                    case Item item:
                        item.Active = false;
                        item.ActiveSpecified = true;
                        Write(Bump(item));
                        break;
                    default:
                        File.Delete(EntityFile(stored.GetType(), stored.Id));
                        break;
                }
            }
        }

        public IntuitEntity Read(Type type, string id)
        {
            lock (StoreLock)
            {
                CheckCompany();
                string file = EntityFile(type, id);
                if (id == null || !File.Exists(file))
                {
                    throw new IdsException($"Object Not Found: {type.Name} {id}");
                }

                return (IntuitEntity)JsonConvert.DeserializeObject(File.ReadAllText(file), type, JsonObjectSerializer.Settings);
            }
        }

        public IList<IntuitEntity> ReadAll(Type type)
        {
            lock (StoreLock)
            {
                CheckCompany();
                string folder = Path.Combine(_companyFolder, type.Name);
                if (!Directory.Exists(folder))
                {
                    return new List<IntuitEntity>();
                }

                return Directory.GetFiles(folder, "*.json")
                    .Select(file => (IntuitEntity)JsonConvert.DeserializeObject(File.ReadAllText(file), type, JsonObjectSerializer.Settings))
                    .ToList();
            }
        }

        private void CheckCompany()
        {
            if (!Directory.Exists(_companyFolder))
            {
                throw new IdsException("No such company: " + _companyFolder);
            }
        }

        private IntuitEntity ReadCurrent(IntuitEntity entity)
        {
            IntuitEntity stored = Read(entity.GetType(), entity.Id);
            if (entity.SyncToken != stored.SyncToken)
            {
                throw new IdsException($"Stale Object Error: {stored.GetType().Name} {stored.Id} is at SyncToken {stored.SyncToken}, not {entity.SyncToken}");
            }

            return stored;
        }

        // Next SyncToken, and a LastUpdatedTime strictly after the stored one.
        private static IntuitEntity Bump(IntuitEntity entity)
        {
            DateTime previous = entity.MetaData.LastUpdatedTime;
            DateTime now = DateTime.UtcNow;
            entity.SyncToken = (long.Parse(entity.SyncToken) + 1).ToString();
            entity.MetaData.LastUpdatedTime = now > previous ? now : previous.AddMilliseconds(1);
            return entity;
        }

        private IntuitEntity Write(IntuitEntity entity)
        {
            Directory.CreateDirectory(Path.Combine(_companyFolder, entity.GetType().Name));
            string json = JsonConvert.SerializeObject(entity, JsonObjectSerializer.Settings);
            File.WriteAllText(EntityFile(entity.GetType(), entity.Id), json);
            return Copy(entity, entity.GetType());
        }

        // A fresh object, as it would come back over the wire (values whose Specified flag is false are not sent).
        private static IntuitEntity Copy(IntuitEntity entity, Type type)
        {
            string json = JsonConvert.SerializeObject(entity, JsonObjectSerializer.Settings);
            return (IntuitEntity)JsonConvert.DeserializeObject(json, type, JsonObjectSerializer.Settings);
        }

        private string EntityFile(Type type, string id)
        {
            return Path.Combine(_companyFolder, type.Name, id + ".json");
        }
    }
}
