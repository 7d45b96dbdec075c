/*
 * Registers AutoMapper maps between plain strings, Intuit.Ipp.Data contact and address types,
 * QuickBooksPostAddress, and the Property address, email and phone types. Each string-to-object
 * map has a reverse that pulls the single string member back out, or returns null for a null
 * object. Address maps rename members whose names differ and leave the rest to AutoMapper's name
 * matching.
 */
using AutoMapper;
using Intuit.Ipp.Data;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    public class AutomapperProfile : Profile
    {
        /// <summary>
        /// The base constructor takes no arguments, and every map below is registered on config
        /// rather than on this profile. The maps therefore belong to whichever configuration the
        /// caller's expression comes from.
        /// </summary>
        public AutomapperProfile(IProfileExpression config) : base()
        {
            // With this set, a null source collection maps to a null destination collection
            // instead of an empty one.
            config.AllowNullCollections = true;

            #region To Intuit.Ipp.Data types
            // Configure Intuit.Ipp.Data.EmailAddress type
            config.CreateMap<string, Intuit.Ipp.Data.EmailAddress>()
                .ForMember(x => x.Address, p => p.MapFrom(x => string.IsNullOrWhiteSpace(x) ? null as Intuit.Ipp.Data.EmailAddress : new Intuit.Ipp.Data.EmailAddress { Address = x }))
                .ReverseMap().ConvertUsing(s => s == null ? null : s.Address);

            // Configure Intuit.Ipp.Data.TelephoneNumber type
            config.CreateMap<string, TelephoneNumber>()
                .ForMember(x => x.FreeFormNumber, p => p.MapFrom(x => string.IsNullOrWhiteSpace(x) ? null as TelephoneNumber : new TelephoneNumber { FreeFormNumber = x }))
                .ReverseMap().ConvertUsing(s => s == null ? null : s.FreeFormNumber);

            // Configure Intuit.Ipp.Data.WebSiteAddress type
            config.CreateMap<string, WebSiteAddress>()
                .ForMember(x => x.URI, p => p.MapFrom(x => string.IsNullOrWhiteSpace(x) ? null as WebSiteAddress : new WebSiteAddress { URI = x }))
                .ReverseMap().ConvertUsing(s => s == null ? null : s.URI);

            // Configure Intuit.Ipp.Data.PhysicalAddress type
            config.CreateMap<Intuit.Ipp.Data.PhysicalAddress, QuickBooksPostAddress>()
                  .ForMember(x => x.Address, p => p.MapFrom(x => x.Line1))
                  .ForMember(x => x.State, p => p.MapFrom(x => x.CountrySubDivisionCode))
                  .ForMember(x => x.Zip, p => p.MapFrom(x => x.PostalCode))
                  .ReverseMap()
                  .ForMember(x => x.Line1, p => p.MapFrom(s => s.Address))
                  .ForMember(x => x.CountrySubDivisionCode, p => p.MapFrom(s => s.State))
                  .ForMember(x => x.PostalCode, p => p.MapFrom(s => s.Zip));

            // Id is ignored in both directions, so the destination keeps its own Id. The other
            // members are matched by name.
            config.CreateMap<Property.PostAddress, QuickBooksPostAddress>()
                .ForMember(x => x.Id, p => p.Ignore())
                .ReverseMap()
                .ForMember(x => x.Id, p => p.Ignore());

            // Configure PELDEBEX.ServerCluster.Property types
            config.CreateMap<string, PELDEBEX.ServerCluster.Property.EmailAddress>()
                .ForMember(x => x.Email, p => p.MapFrom(x => string.IsNullOrWhiteSpace(x) ? null as PELDEBEX.ServerCluster.Property.EmailAddress : new PELDEBEX.ServerCluster.Property.EmailAddress { Email = x }))
                .ReverseMap().ConvertUsing(s => s == null ? null : s.Email);

            // The reverse direction reads LocalNumber, so a PhoneNumber becomes just its local
            // number string, or null when the object itself is null.
            config.CreateMap<string, PELDEBEX.ServerCluster.Property.PhoneNumber>()
                .ForMember(x => x.LocalNumber, p => p.MapFrom(x => string.IsNullOrWhiteSpace(x) ? null as PELDEBEX.ServerCluster.Property.PhoneNumber : new PELDEBEX.ServerCluster.Property.PhoneNumber { LocalNumber = x }))
                .ReverseMap().ConvertUsing(s => s == null ? null : s.LocalNumber);

            // Member names that differ are paired explicitly: AddressName "Home" becomes Label
            // "Home", Address becomes Street1 and State becomes Region. The reverse applies the
            // same pairs back, and Id is again ignored both ways.
            config.CreateMap<QuickBooksPostAddress, PELDEBEX.ServerCluster.Property.PostAddress>()
                .ForMember(x => x.Id, p => p.Ignore())
                .ForMember(x => x.Label, p => p.MapFrom(s => s.AddressName))
                .ForMember(x => x.Street1, p => p.MapFrom(s => s.Address))
                .ForMember(x => x.Region, p => p.MapFrom(s => s.State))
                .ReverseMap()
                .ForMember(x => x.Id, p => p.Ignore())
                .ForMember(x => x.AddressName, p => p.MapFrom(s => s.Label))
                .ForMember(x => x.Address, p => p.MapFrom(s => s.Street1))
                .ForMember(x => x.State, p => p.MapFrom(s => s.Region));
            #endregion
        }
    }
}
