/*
 * Registers an AutoMapper map from a QuickBooks Item to an invoice product sync header on the
 * expression passed into the constructor, not on the profile itself.
 */
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks {
    using System;
    using AutoMapper;
    using Intuit.Ipp.Data;
    using Intuit.Ipp.Utility;

    public class InvoiceProductAutomapperProfile : Profile {
        public InvoiceProductAutomapperProfile(IProfileExpression config) {
            // IsRemoved is the inverse of Active, so an inactive item reads as removed; LastUpdate
            // is the metadata's last-updated time converted to UTC.
            config.CreateMap<Item, QuickBooksInvoiceProductSyncHeader>()
                  .ForMember(u => u.Name, o => o.MapFrom(s => s.Name))
                  .ForMember(u => u.UnitPrice, o => o.MapFrom(s => s.UnitPrice))
                  .ForMember(u => u.IsRemoved, o => o.MapFrom(s => !s.Active))
                  .ForMember(u => u.Type, o => o.MapFrom(s => s.Type))
                  .ForMember(u => u.LastUpdate, o => o.MapFrom(s => s.MetaData.LastUpdatedTime.ToUniversalTime()));
        }
    }
}
