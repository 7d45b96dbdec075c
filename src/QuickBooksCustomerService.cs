/*
 * Exposes QuickBooks customers through a synchronous entity-service interface by blocking on an
 * async contact entity service. Get, Update and Delete pass straight through to that service. Save
 * first filters out empty input and contacts the converter classifies as vendors. GetDistinction
 * turns a customer into a list holding at most its primary email address. Subclasses supply
 * Initialize.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks;

public abstract class QuickBooksCustomerService : IQuickBooksCustomerService, ISyncEntityService<string, QuickBooksCustomer>
{
    private static readonly ILogger Logger = Utils.Common.AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    private readonly IQuickBooksContactConverter _quickBooksContactConverter;
    private readonly IQuickBooksContactEntityService _quickBooksContactEntityService;

    public abstract void Initialize(SyncConfig syncConfig);

    protected QuickBooksCustomerService(IQuickBooksContactConverter quickBooksContactConverter, IQuickBooksContactEntityService quickBooksContactEntityService)
    {
        _quickBooksContactConverter = quickBooksContactConverter;
        _quickBooksContactEntityService = quickBooksContactEntityService;
    }

    // Service-to-Entity method
    public QuickBooksCustomer? Get(string quickBooksContactId) => _quickBooksContactEntityService.Get(quickBooksContactId).GetAwaiter().GetResult();

    public QuickBooksCustomer? Save(QuickBooksCustomer? quickBooksCustomer)
    {
        // A null customer, or one with no wrapped Entity, returns null without reaching the entity
        // service.
        if (quickBooksCustomer?.Entity is null)
        {
            return null;
        }

        // Should not be reach. If you need to reach this point, you are coding incorrectly.
        if (_quickBooksContactConverter.GetQuickBooksCustomerType(quickBooksCustomer!.Entity!) == CustomerType.VENDOR)
        {
            // Vendor contacts are not saved; they are logged when Information is enabled and
            // rejected with null.
            if (Logger.IsEnabled(LogLevel.Information)) Logger.LogInformation("[QuickBooksCustomerService] {serviceName} DO NOT SUPPORT {quickBooksContact} as Customer", GetType().Name, quickBooksCustomer!.Entity!.CompanyName);
            return null;
        }

        // GetAwaiter().GetResult() blocks the caller and rethrows the task's exception directly
        // rather than wrapped in an AggregateException.
        return _quickBooksContactEntityService.Save(quickBooksCustomer!).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Unlike Save, Update applies no null or vendor check before delegating.
    /// </summary>
    public QuickBooksCustomer? Update(QuickBooksCustomer? quickBooksCustomer) => _quickBooksContactEntityService.Update(quickBooksCustomer).GetAwaiter().GetResult();

    public void Delete(string quickBooksContactId) => _quickBooksContactEntityService.Delete(quickBooksContactId).GetAwaiter().GetResult();

    public IList<string> GetDistinction(QuickBooksCustomer? entity)
    {
        if (entity is null)
        {
            return new List<string>();
        }

        string? primaryEMailAddress = entity?.Entity?.PrimaryEmailAddr?.Address;
        // A missing or whitespace-only address, such as "  ", yields an empty list.
        if (string.IsNullOrWhiteSpace(primaryEMailAddress))
        {
            return new List<string>();
        }

        return new List<string> { primaryEMailAddress };
    }
}
