/*
 * Drives a one-way customer sync from QuickBooks into InfoFlo by filling in the hooks of the
 * generic SyncEngine base. GetAllHeaders pulls both header lists and copies each matched InfoFlo
 * record's external sync time onto its QuickBooks header, so the base can judge what changed. The
 * base then calls the load, add and update hooks for each record. All service access goes through
 * the QuickBooksSyncParam passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Common.Sync;

namespace PELDEBEX.ServerCluster.Sync
{
    public class QuickBooksSyncEngine : SyncEngine<QBHeader, InfoFloHeader, QBSyncHeaderPair<QBHeader, InfoFloHeader>,
        QBSyncExclusion, ObjectSyncExclusion, QBSyncEntity, IObjectBase, String, Guid>
    {
        private readonly ILog _logger;
        private readonly QuickBooksSyncParam _param;

        public QuickBooksSyncEngine(QuickBooksSyncParam param)
        {
            _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
            _param = param;
            // Only source adds and updates are enabled, so nothing is written back to QuickBooks
            // and no record is deleted on either side.
            SyncConfig = new SyncConfig
            {
                SyncMode = SyncMode.MergeFromSrc,
                IsSyncAddFromDest = false,
                IsSyncAddFromSrc = true,
                IsSyncDeleteFromDest = false,
                IsSyncDeleteFromSrc = false,
                IsSyncUpdateFromDest = false,
                IsSyncUpdateFromSrc = true,
            };
        }

        protected override int GetAverageHeaderKeys()
        {
            return 1;
        }

        protected override string GetSrcName()
        {
            return "QuickBooks";
        }

        protected override string GetDestName()
        {
            return "InfoFlo";
        }

        protected override string GetSrcDisplayTitle(QBSyncEntity entitySrc)
        {
            return entitySrc.Id.ToString(CultureInfo.InvariantCulture);
        }

        protected override string GetDestDisplayTitle(IObjectBase entityDest)
        {
            return entityDest.Id.ToString();
        }

        protected override void GetAllHeaders(out IList<QBHeader> headerSrcList,
            out IList<InfoFloHeader> headerDestList)
        {
            headerSrcList = _param.SyncSrc.GetHeaderList(_param.SrcFrom);
            headerDestList = _param.SyncDest.GetHeaderList(_param.UserId, _param.DestFrom);
            // Keyed by the QuickBooks id each InfoFlo header stores, so each source header is
            // matched with one lookup. Headers with no stored id are left out.
            var headerDestDictionary = new Dictionary<String, InfoFloHeader>();
            foreach (var h in headerDestList)
            {
                if (String.IsNullOrEmpty(h.QBEntryId))
                    continue;

                try
                {
                    // Dictionary.Add throws on a repeated key. The error is logged and the first
                    // header with that id stays, so one repeated id does not stop the run.
                    headerDestDictionary.Add(h.QBEntryId, h);
                }
                catch (Exception ex)
                {
                    _logger.Error(String.Format("Duplicate Header dest QBEntryId '{0}'", h.QBEntryId), ex);
                }

            }

            foreach (var h in headerSrcList)
            {
                InfoFloHeader h2;
                // A source header with no InfoFlo match keeps its LastSync unchanged. For example,
                // source Id "A1" and a destination header with QBEntryId "A1" give the source
                // header that destination header's LastSyncExternal.
                headerDestDictionary.TryGetValue(h.Id, out h2);
                if (h2 != null)
                    h.LastSync = h2.LastSyncExternal;
            }
        }

        protected override QBSyncEntity LoadEntityFromSrc(QBHeader headerSrc)
        {
            return _param.SyncSrc.Load(headerSrc.QBEntryId);
        }

        protected override IObjectBase LoadEntityFromDest(InfoFloHeader headerDest)
        {
            return _param.SyncDest.Load(headerDest.Id);
        }

        protected override void AddSrcEntityToDest(QBSyncEntity entitySrc, QBHeader headerSrc)
        {
            _param.SyncDest.Insert(entitySrc);
        }

        protected override void UpdateSrcEntityToDest(QBSyncEntity entitySrc,
            QBSyncHeaderPair<QBHeader, InfoFloHeader> pair)
        {
            _param.SyncDest.Update(entitySrc, pair.HeaderDest);
        }

        protected override String GetHeaderSrcLog(QBHeader header)
        {
            return String.Format("{0} {1}", header.QBEntryId, header.CustomerName);
        }
    }
}
