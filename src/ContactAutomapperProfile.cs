/*
 * Registers, on the passed-in config rather than on this profile, an AutoMapper map that turns a
 * QuickBooks Customer into a QuickBooksContactHeader.
 */
using AutoMapper;
using Intuit.Ipp.Data;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    /// <inheritdoc />
    public class ContactAutomapperProfile : Profile
    {
        /// <inheritdoc />
        public ContactAutomapperProfile(IProfileExpression config)
        {
            // Name and email members are renamed explicitly; other members fall to AutoMapper's
            // same-name matching, and LastUpdate is converted to UTC.
            config.CreateMap<Customer, QuickBooksContactHeader>()
                .ForMember(x => x.FirstName, o => o.MapFrom(s => s.GivenName))
                .ForMember(x => x.LastName, o => o.MapFrom(s => s.FamilyName))
                .ForMember(x => x.MainEmail, o => o.MapFrom(s => s.PrimaryEmailAddr))
                .ForMember(x => x.LastUpdate, o => o.MapFrom(s => s.MetaData.LastUpdatedTime.ToUniversalTime()))
                ;
        }
    }
}
