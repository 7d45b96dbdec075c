/*
 * Converts invoices and estimates between the InfoFlo model (InvoiceBase) and QuickBooks invoices
 * in both directions, covering customer, addresses, line items, taxes, discount, term, currency,
 * status and payments. Initialize must run first for each sync. It picks the QuickBooks entity
 * service from the SyncConfig, and that service's runtime type decides Online versus Desktop
 * handling. It also clears the per-instance lookup lists, which are then loaded lazily on first
 * use and reused across conversions. Term, currency and status lists sit in CacheManager under
 * fixed keys with a one-hour cycle and are not reset by Initialize. Both directions resolve
 * customers through a pair of dictionaries built from stored contact header pairs, and both hand
 * payments to a per-payment helper, paired by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Intuit.Ipp.Data;
using Microsoft.Extensions.Logging;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.ServerCluster.Sync;
using PELDEBEX.Utils.Common;
using Company = PELDEBEX.ServerCluster.Module.Company;
using Currency = PELDEBEX.ServerCluster.Property.Currency;
using Entity = PELDEBEX.ServerCluster.Object.Entity;
using Estimate = PELDEBEX.ServerCluster.Module.Estimate;
using Invoice = PELDEBEX.ServerCluster.Module.Invoice;
using Item = Intuit.Ipp.Data.Item;
using Term = Intuit.Ipp.Data.Term;

namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
	/// <summary>
	/// </summary>
	public class QuickBooksInvoiceConverter : SyncEntityConvertService<string, InvoiceBase,
		QuickBooksInvoice>, IQuickBooksInvoiceConverter
	{
		#region Log

		/// <summary>
		///     静态日志
		/// </summary>
		private static readonly ILogger Logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod()?.DeclaringType);

		#endregion

		#region Private Field

		/// <summary>
		///     公司服务
		/// </summary>
		private readonly ICompanyService _companyService;

		/// <summary>
		///     缓存清理时间间隔
		/// </summary>
		private readonly TimeSpan _cacheClearCycle = TimeSpan.FromHours(1);

		/// <summary>
		///     QuickBooksOnline联系人标头对服务
		/// </summary>
		private readonly IQuickBooksContactHeaderPairRepositoryService
			_quickBooksOnlineContactHeaderPairRepositoryService;

		/// <summary>
		///     QuickBooksDesktop联系人标头对服务
		/// </summary>
		private readonly IQuickBooksContactHeaderPairRepositoryService _quickBooksDesktopContactHeaderPairRepositoryService;

		/// <summary>
		///     Infoflo与QuickBooks联系人字典矩阵(当前Infoflo联系人或公司ID，当前QuickBooks联系人或公司ID)
		///     <para>访问次数较多,单次访问数据量较大</para>
		/// </summary>
		private Dictionary<Guid, string> _infoFloQuickBooksContactDictionaryMatrix;

		/// <summary>
		///     Infoflo客户服务
		/// </summary>
		private readonly IInfoFloCustomerService _infoFloCustomerService;

		/// <summary>
		///     QuickBooks InfoFlo客户
		///     QuickBooks客户Id集合
		/// </summary>
		private Dictionary<string, Guid> _infoFloQuickBooksCustomerDictionaryMatrix;

		/// <summary>
		///     发票折扣服务
		/// </summary>
		private readonly IInvoiceDiscountService _invoiceDiscountService;

		/// <summary>
		///     发票折扣
		/// </summary>
		private IList<InvoiceDiscount> _infoFloQuickBooksDiscountList;

		/// <summary>
		///     发票条款服务
		/// </summary>
		private readonly IInvoiceTermService _invoiceTermService;

		/// <summary>
		///     支付方式服务
		/// </summary>
		private readonly IInvoicePaymentMethodService _invoicePaymentMethodService;

		/// <summary>
		///     付款方法
		/// </summary>
		private IList<InvoicePaymentMethod> _infoFloQuickBooksPaymentMethodList;

		/// <summary>
		///     Quickbooks项列表
		/// </summary>
		private IList<Item> _quickBooksItemList;

		/// <summary>
		///     QuickBooks发票实体服务
		/// </summary>
		private IQuickBooksInvoiceEntityService quickBooksInvoiceEntityService;

		/// <summary>
		///     QuickBooks条款列表
		/// </summary>
		private IList<Intuit.Ipp.Data.Term> _quickBooksTermList;

		/// <summary>
		///     发票状态服务
		/// </summary>
		private readonly IInvoiceStatusService _invoiceStatusService;

		/// <summary>
		///     货币服务
		/// </summary>
		private readonly ICurrencyService _currencyService;

		/// <summary>
		///     クイックブックスの支払い方法
		/// </summary>
		private IList<PaymentMethod> _quickBooksPaymentMethodList;

		/// <summary>
		///     QuickBooks税码列表
		/// </summary>
		private IList<TaxCode> _quickBooksTaxCodeList;

		/// <summary>
		///     税费服务
		/// </summary>
		private readonly ITaxService _taxService;

		/// <summary>
		///     税列表情報
		/// </summary>
		private IList<Tax> _taxInfoList;

		/// <summary>
		///     日期时间
		/// </summary>
		private readonly IDateTime _dateTime;

		/// <summary>
		/// QuickBooks实体服务工厂
		/// </summary>
		private readonly IQuickBooksEntityServiceFactory _quickBooksEntityServiceFactory;

		#endregion Private Field

		#region Constructor

		/// <summary>
		///     初始化QuickBooksInvoiceConverter的新实例
		/// </summary>
		/// <param name="quickBooksOnlineContactHeaderPairRepositoryService">QuickBooksOnline联系人头对存储库服务</param>
		/// <param name="quickBooksDesktopContactHeaderPairRepositoryService">QuickBooksDesktop联系人标头对存储库服务</param>
		/// <param name="infoFloCustomerService">InfoFlo客户服务</param>
		/// <param name="companyService">公司服务</param>
		/// <param name="taxService">税费服务</param>
		/// <param name="invoiceDiscountService">发票折扣服务</param>
		/// <param name="invoiceTermService">发票期限服务</param>
		/// <param name="currencyService">货币服务</param>
		/// <param name="invoiceStatusService">发票状态服务</param>
		/// <param name="invoicePaymentMethodService">支付方式服务</param>
		/// <param name="quickBooksEntityServiceFactory">QuickBooks实体服务工厂</param>
		public QuickBooksInvoiceConverter(
			IQuickBooksContactHeaderPairRepositoryService quickBooksOnlineContactHeaderPairRepositoryService,
			IQuickBooksContactHeaderPairRepositoryService quickBooksDesktopContactHeaderPairRepositoryService,
			IInfoFloCustomerService
				infoFloCustomerService, ICompanyService companyService, ITaxService taxService,
			IInvoiceDiscountService invoiceDiscountService, IInvoiceTermService invoiceTermService,
			ICurrencyService currencyService, IInvoiceStatusService invoiceStatusService,
			IInvoicePaymentMethodService invoicePaymentMethodService,IQuickBooksEntityServiceFactory quickBooksEntityServiceFactory)
		{
			// Online and Desktop contact header pair services arrive as two parameters of the same
			// interface type; each conversion chooses between them by the account type of the
			// service set in Initialize.
			_quickBooksOnlineContactHeaderPairRepositoryService = quickBooksOnlineContactHeaderPairRepositoryService;
			_quickBooksDesktopContactHeaderPairRepositoryService =
				quickBooksDesktopContactHeaderPairRepositoryService;
			_infoFloCustomerService = infoFloCustomerService;
			_companyService = companyService;
			_taxService = taxService;
			_invoiceDiscountService = invoiceDiscountService;
			_invoiceTermService = invoiceTermService;
			_currencyService = currencyService;
			_invoiceStatusService = invoiceStatusService;
			_invoicePaymentMethodService = invoicePaymentMethodService;
			this._quickBooksEntityServiceFactory = quickBooksEntityServiceFactory;

			// _dateTime is created here rather than injected, so ModifiedOn always comes from
			// DateTimeSystem's UtcNow.
			_dateTime = new DateTimeSystem();
		}

		#endregion Constructor

		#region Private Property

		/// <summary>
		///     QuickBooks Online发票条款服务
		/// </summary>
		/// <returns></returns>
		private IQuickBooksOnlineInvoiceEntityService GetQuickBooksInvoiceEntityServiceOnline()
		{
			// Returns null when the current service is not the Online variant; its only caller is
			// on the Online branch of the item loop.
			return quickBooksInvoiceEntityService as IQuickBooksOnlineInvoiceEntityService;
		}

		/// <summary>
		///     发票折扣
		/// </summary>
		/// <returns></returns>
		private IList<InvoiceDiscount> GetInfoFloQuickBooksDiscountList()
		{
			// Loads all InfoFlo discounts once and keeps them until Initialize resets the field;
			// the assignment inside ?? both caches and returns the list.
			return _infoFloQuickBooksDiscountList
			       ?? (_infoFloQuickBooksDiscountList =
				       _invoiceDiscountService.LoadAll(new PageSortFilter()).Data);
		}

		/// <summary>
		///     客户账户类型
		/// </summary>
		/// <returns>账户类型</returns>
		private AccountType GetQuickBooksAccountType()
		{
			// The account type comes from the service's runtime type, not from SyncConfig.
			// Anything not implementing the Online interface counts as Desktop, including a null
			// service before Initialize.
			if (quickBooksInvoiceEntityService is IQuickBooksOnlineInvoiceEntityService)
			{
				return AccountType.QuickBooksOnline;
			}

			return AccountType.QuickBooksDesktop;
		}

		#endregion Private Property

		#region Public Override Method

		/// <summary>
		///     初始化
		/// </summary>
		/// <param name="syncConfig">同步配置器</param>
		public override void Initialize(SyncConfig syncConfig)
		{
			// Resetting every lazily loaded list makes the next conversion reload QuickBooks and
			// InfoFlo lookups for the new configuration. A payment method list preset through
			// SetPaymentMethods before this call is discarded too.
			_quickBooksTermList = null;
			_quickBooksItemList = null;
			_quickBooksTaxCodeList = null;
			_taxInfoList = null;
			_quickBooksPaymentMethodList = null;
			_infoFloQuickBooksDiscountList = null;
			_infoFloQuickBooksPaymentMethodList = null;
			_infoFloQuickBooksContactDictionaryMatrix = null;
			_infoFloQuickBooksCustomerDictionaryMatrix = null;

			// GetQuickBooksAccountType and every QuickBooks lookup depend on this service.
			// Converting before Initialize fails on the null service.
			quickBooksInvoiceEntityService = _quickBooksEntityServiceFactory.GetInvoiceService(syncConfig);
		}

		/// <summary>
		///     转换外部发票实体到Infoflo发票实体
		///     <para>向上转型，派生类型集合</para>
		/// </summary>
		/// <param name="syncConfig">同步分配器</param>
		/// <param name="externalEntity">外部发票</param>
		/// <param name="infoFloEntity">保存时不为null,另存为时可能为null</param>
		/// <returns>Infoflo发票模型</returns>
		public override InvoiceBase ConvertExternalToInfoFlo(SyncConfig syncConfig,
			QuickBooksInvoice externalEntity,
			InvoiceBase infoFloEntity = null)
		{
			// Delegates to ConvertFromQuickBooksToInfoFlo; syncConfig is not passed on, so the
			// conversion works with whatever service Initialize selected.
			return ConvertFromQuickBooksToInfoFlo(externalEntity, infoFloEntity);
		}

		/// <summary>
		///		设置支付方式
		/// </summary>
		/// <param name="paymentMethods">支付方式</param>
		internal void SetPaymentMethods(List<PaymentMethod> paymentMethods)
		{
			// Presets the QuickBooks payment method list so Online payment lookups skip
			// Helper.FindAll; it only takes effect if called after Initialize, which sets the same
			// field to null.
			_quickBooksPaymentMethodList = paymentMethods;
		}

		/// <summary>
		///		クイックブックスの支払い方法
		/// </summary>
		/// <param name="paymentMethods">クイックブックスの支払い方法</param>
		/// <returns></returns>
		internal void SetQuickBooksPaymentMethod(IList<PaymentMethod> paymentMethods)
		{
			// Same effect as SetPaymentMethods, but it accepts any IList.
			_quickBooksPaymentMethodList = paymentMethods;
		}

		/// <summary>
		///     转换Infoflo发票实体到外部发票实体
		///     <para>向上转型，派生类型集合</para>
		/// </summary>
		/// <param name="syncConfig">同步分配器</param>
		/// <param name="infoFloEntity">Infoflo发票</param>
		/// <param name="externalEntity">保存时不为null,另存为时可能为null</param>
		/// <returns>Intuit外部发票实体集合</returns>
		public override QuickBooksInvoice ConvertInfoFloToExternal(SyncConfig syncConfig, InvoiceBase infoFloEntity,
			QuickBooksInvoice externalEntity = null)
		{
			// Delegates to ConvertFromInfoFloToQuickBooks; syncConfig is likewise not passed on.
			return ConvertFromInfoFloToQuickBooks(infoFloEntity, externalEntity);
		}

		#endregion Public Override Method

		#region Internal Method

		/// <summary>
		///     转换Quickbooks发票到Infoflo发票
		/// </summary>
		/// <param name="quickBooksInvoice">QuickBooks发票实体</param>
		/// <param name="invoiceBase">保存时不为null,另存为时可能为null(字典映射)</param>
		/// <returns>infoflo发票</returns>
		internal InvoiceBase ConvertFromQuickBooksToInfoFlo(QuickBooksInvoice quickBooksInvoice,
			InvoiceBase invoiceBase = null)
		{
			// A null wrapper and a wrapper without Entity both stop the conversion before anything
			// on invoiceBase changes.
			if (quickBooksInvoice?.Entity == null)
			{
				Logger.LogError(LocalizationMessages.NothingSyncTask);
				throw new ApplicationException(LocalizationMessages.NothingSyncTask);
			}

			// Invoice current user
			var infoFloUserId = ContextHeader.GetHeader<Guid>("UserId");

			// Data initialization
			if (invoiceBase == null)
			{
				// Only a new InfoFlo object is typed here. Every InvoiceType other than Invoice
				// becomes an Estimate, and an existing invoiceBase keeps its own class.
				if (quickBooksInvoice.InvoiceType == InvoiceType.Invoice)
				{
					invoiceBase = new Invoice();
				}
				else
				{
					invoiceBase = new Estimate();
				}

				invoiceBase.CreatedBy = infoFloUserId;
				// CreatedOn takes the QuickBooks Timestamp only for new objects, so updates keep
				// the original creation data.
				invoiceBase.CreatedOn = quickBooksInvoice.Timestamp;
				invoiceBase.OwnerId = infoFloUserId;
				invoiceBase.ShippingAddress = new PostAddress();
			}

			// Items are rebuilt from scratch on every conversion, so any items on an existing
			// invoiceBase are replaced, not merged.
			invoiceBase.Items = new List<InvoiceItem>();

			// An existing object loaded without addresses gets empty ones, so the field-by-field
			// copies below never dereference null.
			if (invoiceBase.BillingAddress == null)
			{
				invoiceBase.BillingAddress = new PostAddress();
			}

			if (invoiceBase.ShippingAddress == null)
			{
				invoiceBase.ShippingAddress = new PostAddress();
			}

			// Fill out infoflo invoices other than InvoiceNumber, Date, DueDate, Items, Discount, Term, Shipping, Total, Currency, Status, Payments
			invoiceBase.InvoiceNumber = quickBooksInvoice.Entity.DocNumber;
			invoiceBase.Date = quickBooksInvoice.Entity.TxnDate;
			// Estimates carry their end date as ExpirationDate, so non-invoice types read the
			// Estimate wrapper. A DateTime.MinValue here is filled from the term further down.
			invoiceBase.DueDate = quickBooksInvoice.InvoiceType == InvoiceType.Invoice
				? quickBooksInvoice.Entity.DueDate
				: quickBooksInvoice.Estimate.ExpirationDate;
			// Shipping and PreviousBalance are always reset to 0, and Total is taken as QuickBooks
			// reports it rather than recomputed from the lines.
			invoiceBase.Shipping = 0;
			invoiceBase.Total = quickBooksInvoice.Entity.TotalAmt;
			invoiceBase.PreviousBalance = 0;
			invoiceBase.Memo = quickBooksInvoice.Entity.PrivateNote;

			// Billing Address
			if (quickBooksInvoice.Entity.BillAddr != null)
			{
				// Fields are overwritten only when QuickBooks sends a BillAddr; without one, an
				// existing InfoFlo billing address stays as it was. CountrySubDivisionCode maps to
				// Region, and Line1 through Line4 map to Street1 through Street4.
				invoiceBase.BillingAddress.Country = quickBooksInvoice.Entity.BillAddr.Country;
				invoiceBase.BillingAddress.City = quickBooksInvoice.Entity.BillAddr.City;
				invoiceBase.BillingAddress.Region = quickBooksInvoice.Entity.BillAddr.CountrySubDivisionCode;
				invoiceBase.BillingAddress.Street1 = quickBooksInvoice.Entity.BillAddr.Line1;
				invoiceBase.BillingAddress.Street2 = quickBooksInvoice.Entity.BillAddr.Line2;
				invoiceBase.BillingAddress.Street3 = quickBooksInvoice.Entity.BillAddr.Line3;
				invoiceBase.BillingAddress.Street4 = quickBooksInvoice.Entity.BillAddr.Line4;
				invoiceBase.BillingAddress.Zip = quickBooksInvoice.Entity.BillAddr.PostalCode;
			}

			// Email address
			invoiceBase.EmailAddress = quickBooksInvoice.Entity.BillEmail?.Address;

			// Shipping Address
			if (quickBooksInvoice.Entity.ShipAddr != null)
			{
				// Uses the same mapping as the billing address; a missing ShipAddr leaves the
				// existing shipping address untouched.
				invoiceBase.ShippingAddress.Country = quickBooksInvoice.Entity.ShipAddr.Country;
				invoiceBase.ShippingAddress.City = quickBooksInvoice.Entity.ShipAddr.City;
				invoiceBase.ShippingAddress.Region = quickBooksInvoice.Entity.ShipAddr.CountrySubDivisionCode;
				invoiceBase.ShippingAddress.Street1 = quickBooksInvoice.Entity.ShipAddr.Line1;
				invoiceBase.ShippingAddress.Street2 = quickBooksInvoice.Entity.ShipAddr.Line2;
				invoiceBase.ShippingAddress.Street3 = quickBooksInvoice.Entity.ShipAddr.Line3;
				invoiceBase.ShippingAddress.Street4 = quickBooksInvoice.Entity.ShipAddr.Line4;
				invoiceBase.ShippingAddress.Zip = quickBooksInvoice.Entity.ShipAddr.PostalCode;
			}

			// Contacts or Company of Invoices
			if (_infoFloQuickBooksCustomerDictionaryMatrix == null)
			{
				// Both dictionaries are built together the first time either direction needs them,
				// so this null check on the customer matrix also guards the contact matrix.
				// Desktop pairs come from the Desktop repository service and all others from the
				// Online one.
				IList<QuickBooksContactHeaderPair> contactHeaderPairList =
					GetQuickBooksAccountType() == AccountType.QuickBooksDesktop
						? _quickBooksDesktopContactHeaderPairRepositoryService.LoadAllHeaderPairs(
							GetQuickBooksAccountType())
						: _quickBooksOnlineContactHeaderPairRepositoryService.LoadAllHeaderPairs(
							GetQuickBooksAccountType());
				// The customer matrix maps a QuickBooks customer id to an InfoFlo id. The contact
				// matrix holds the reverse, keyed by InfoFlo contact or company id, and only the
				// InfoFlo-to-QuickBooks direction reads it.
				_infoFloQuickBooksCustomerDictionaryMatrix = new Dictionary<string, Guid>();
				_infoFloQuickBooksContactDictionaryMatrix = new Dictionary<Guid, string>();
				foreach (var contactHeaderPair in contactHeaderPairList)
				{
					// Pairs missing either side are skipped. Dictionary.Add throws
					// ArgumentException on a repeated key, so two pairs sharing an ExternalId or
					// an InfoFloId make this build throw.
					if (!contactHeaderPair.ExternalId.IsDefault() &&
					    contactHeaderPair.InfoFloId != Guid.Empty)
					{
						_infoFloQuickBooksCustomerDictionaryMatrix.Add(contactHeaderPair.ExternalId,
							contactHeaderPair.InfoFloId);
						_infoFloQuickBooksContactDictionaryMatrix.Add(contactHeaderPair.InfoFloId,
							contactHeaderPair.ExternalId);
					}
				}
			}

			// Invoice Customer
			if (!_infoFloQuickBooksCustomerDictionaryMatrix.TryGetValue(
				quickBooksInvoice.Entity.CustomerRef.Value, out Guid infoFloCustomerId))
			{
				// A QuickBooks customer without a header pair cannot be mapped, so the conversion
				// fails with the unknown CustomerRef value appended to the message.
				string errorMsg = LocalizationMessages.InvoiceCustomerNotSet +
				                  quickBooksInvoice.Entity.CustomerRef.Value;
				Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
					errorMsg);
				throw new ApplicationException(errorMsg);
			}

			InfoFloCustomer infoFloCustomer = _infoFloCustomerService.Get(infoFloCustomerId);
			// A pair that points to a missing InfoFlo customer, or to one whose type is Undefined,
			// is treated as not found.
			if (infoFloCustomer == null || infoFloCustomer.CustomerType == CustomerType.Undefined)
			{
				string errorMsg = $"{LocalizationMessages.InfoFloCustomerNotFound}{infoFloCustomerId}";
				Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
					errorMsg);
				throw new ApplicationException(errorMsg);
			}

			// Invoice contact or company - Bill to
			if (infoFloCustomer.CustomerType == CustomerType.Contact)
			{
				// Contact names are copied and CompanyName is cleared first, so a contact invoice
				// shows a company only when the contact has a linked business entity of type
				// Company.
				invoiceBase.Prefix = infoFloCustomer.Contact?.Contact.Prefix;
				invoiceBase.FirstName = infoFloCustomer.Contact?.Contact.FirstName;
				invoiceBase.MiddleName = infoFloCustomer.Contact?.Contact.MiddleName;
				invoiceBase.LastName = infoFloCustomer.Contact?.Contact.LastName;
				invoiceBase.CompanyName = null;

				// Only the first business entity of type Company is used, and its name is read
				// from the company service rather than from the entity.
				Object.Entity contactCompany = infoFloCustomer.Contact?.BusinessEntities?.FirstOrDefault(m =>
					m.EntityType == EntityType.Company);
				if (contactCompany != null && contactCompany.Id != Guid.Empty)
				{
					Company company = _companyService.Get(contactCompany.Id);
					invoiceBase.CompanyName = company?.Name;
				}

				// Contacts set only ContactId and companies set only CompanyId; the other id keeps
				// whatever value an existing invoice had.
				invoiceBase.ContactId = infoFloCustomer.Contact?.Contact.Id ?? Guid.Empty;
			}
			else if (infoFloCustomer.CustomerType == CustomerType.Company)
			{
				invoiceBase.CompanyName = infoFloCustomer.Company?.Company?.CompanyName;
				invoiceBase.CompanyId = infoFloCustomer.Company?.Company?.Id ?? Guid.Empty;
			}

			// Prepare QuickBooks Tax codes
			if (_quickBooksTaxCodeList == null)
			{
				// QuickBooks tax codes and InfoFlo taxes are loaded once per Initialize and shared
				// with the reverse direction.
				_quickBooksTaxCodeList = quickBooksInvoiceEntityService.LoadAllTaxCode();
			}

			// taxInvoice information
			if (_taxInfoList == null)
			{
				_taxInfoList = _taxService.LoadAll(new PageSortFilter()).Data;
			}

			// Online line taxes are used only when the invoice applies tax at all; the Desktop tax
			// branch below ignores this flag.
			bool isFillInvoiceLevelTax = quickBooksInvoice.Entity.GlobalTaxCalculation !=
			                             GlobalTaxCalculationEnum.NotApplicable;

			// Fill out of infoflo items from QuickBooks invoices discount and entitys(for QuickBooks discount)
			// QuickBooks discount invoices will not be brought in
			Line quickBooksDiscountLineByInvoice = null;
			// Discount lines are remembered here rather than converted, and with several the last
			// one wins. Sales lines need a non-blank Id; lines of other detail types and lines
			// without an Id are skipped.
			foreach (var invoiceLine in quickBooksInvoice.Entity.Line)
			{
				// quickbooks discount
				if (invoiceLine.DetailType == LineDetailTypeEnum.DiscountLineDetail)
				{
					quickBooksDiscountLineByInvoice = invoiceLine;
				}
				// quickbooks invoice details
				else if (!string.IsNullOrWhiteSpace(invoiceLine.Id) &&
				         invoiceLine.DetailType == LineDetailTypeEnum.SalesItemLineDetail)
				{
					InvoiceItem infoFloInvoiceItem = new InvoiceItem();
					// SalesItemline current invoice
					var detailLine = (SalesItemLineDetail)invoiceLine.AnyIntuitObject;
					infoFloInvoiceItem.Description = invoiceLine.Description;
					infoFloInvoiceItem.Quantity = detailLine.Qty;
					if (detailLine.AnyIntuitObject == null)
					{
						infoFloInvoiceItem.UnitPrice = 0;
					}
					else
					{
						// The unit price arrives as an untyped object, so it is parsed from its
						// string form: a decimal 12.50 gives the text 12.50 and parses back to
						// 12.50. A value that does not parse fails the whole conversion.
						if (decimal.TryParse(detailLine.AnyIntuitObject.ToString(), out decimal unitPrice))
						{
							infoFloInvoiceItem.UnitPrice = unitPrice;
						}
						else
						{
							string errorMsg =
								$"{LocalizationMessages.InvoiceSalesItemLineDetailAnyIntuitObjectParseError}{detailLine.AnyIntuitObject}";
							Logger.LogError(LocalizationMessages.SyncTaskError,
								ConvertDetailsToString(quickBooksInvoice), errorMsg);
							throw new ApplicationException(errorMsg);
						}
					}

					// The QuickBooks item name becomes the InfoFlo item name, and the reverse
					// direction looks Online items up by this same name.
					infoFloInvoiceItem.Name = detailLine.ItemRef?.name;

					//Infoflo item tax， invoice tax placed in taxinvoiceitem
					if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
					{
						// An Online TaxCodeRef holds a QuickBooks tax code id, which is resolved
						// to the code's name and then to the InfoFlo Tax of that name. An id
						// missing from the QuickBooks list leaves the item untaxed without error,
						// but a name missing in InfoFlo throws.
						if (isFillInvoiceLevelTax && detailLine.TaxCodeRef != null)
						{
							TaxCode quickBooksTaxCode =
								_quickBooksTaxCodeList.SingleOrDefault(e => e.Id == detailLine.TaxCodeRef.Value);
							if (quickBooksTaxCode != null)
							{
								Tax infoFloTax = _taxInfoList.FirstOrDefault(e =>
									e.Name.EqualsInvariant(quickBooksTaxCode.Name));
								if (infoFloTax == null)
								{
									string errorMsg =
										$"{LocalizationMessages.TaxCodeNotExistForInfoFlo}{quickBooksTaxCode.Name}{LocalizationMessages.TaxCodeNotExistForInfoFloPostfix}";
									Logger.LogError(LocalizationMessages.SyncTaskError,
										ConvertDetailsToString(quickBooksInvoice), errorMsg);
									throw new ApplicationException(errorMsg);
								}

								infoFloInvoiceItem.Taxes = new List<InvoiceItemTax>
								{
									new InvoiceItemTax
									{
										Tax = infoFloTax,
									},
								};
							}
						}
					}
					else if (!string.IsNullOrWhiteSpace(detailLine.TaxCodeRef?.name))
					{
						// Desktop lines carry the tax name directly in TaxCodeRef.name, so no
						// QuickBooks tax code lookup is needed; a blank name leaves the item
						// untaxed.
						Tax infoFloTax =
							_taxInfoList.FirstOrDefault(e => e.Name.EqualsInvariant(detailLine.TaxCodeRef.name));
						if (infoFloTax == null)
						{
							string errorMsg =
								$"{LocalizationMessages.TaxCodeNotExistForInfoFlo}{detailLine.TaxCodeRef.name}{LocalizationMessages.TaxCodeNotExistForInfoFloPostfix}";
							Logger.LogError(LocalizationMessages.SyncTaskError,
								ConvertDetailsToString(quickBooksInvoice), errorMsg);
							throw new ApplicationException(errorMsg);
						}

						infoFloInvoiceItem.Taxes = new List<InvoiceItemTax>
						{
							new InvoiceItemTax
							{
								Tax = infoFloTax,
							},
						};
					}

					invoiceBase.Items.Add(infoFloInvoiceItem);
				}
			}

			// Totals are summed from each InvoiceItem's own SubTotal and Tax. This happens before
			// any Desktop discount item is appended below, so that item is not part of them.
			invoiceBase.SubTotal = invoiceBase.Items.Sum(invoiceItem => invoiceItem.SubTotal);

			invoiceBase.Tax = invoiceBase.Items.Sum(invoiceItem => invoiceItem.Tax);

			// The as cast gives null both when no discount line was seen and when its detail is
			// not a DiscountLineDetail; both cases fall through to the configured default
			// discount.
			var quickBooksDiscountLineDetailByInvoice =
				quickBooksDiscountLineByInvoice?.AnyIntuitObject as DiscountLineDetail;

			// quickbooks discount or getting discount configured through infoflo
			if (quickBooksDiscountLineDetailByInvoice != null)
			{
				if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
				{
					// For Online, a percent discount keeps DiscountPercent, e.g. 10 for ten
					// percent, and a fixed discount takes the line Amount. A new Discount object
					// is built each time rather than matched against the InfoFlo discount list.
					if (quickBooksDiscountLineDetailByInvoice.PercentBased)
					{
						invoiceBase.Discount = new InvoiceDiscount
						{
							Type = InvoiceDiscountType.Percentage,
							Name = "Discount",
							Value = quickBooksDiscountLineDetailByInvoice.DiscountPercent
						};
					}
					else
					{
						invoiceBase.Discount = new InvoiceDiscount
						{
							Type = InvoiceDiscountType.Value,
							Name = "Discount",
							Value = quickBooksDiscountLineByInvoice.Amount
						};
					}
				}
				else
				{
					// Desktop discounts become an ordinary item with Quantity 1 and the line
					// Amount as unit price, so the discount appears among the items, and
					// invoiceBase.Discount is left unchanged.
					InvoiceItem infoFloInvoiceItem = new InvoiceItem
					{
						Description = quickBooksDiscountLineByInvoice.Description,
						Quantity = 1,
						UnitPrice = quickBooksDiscountLineByInvoice.Amount
					};

					//Has classification
					if (!string.IsNullOrWhiteSpace(quickBooksDiscountLineDetailByInvoice.ClassRef?.name))
					{
						// The QuickBooks class name becomes the item name;
						// AddQuickBooksDiscountLine writes the item name back into ClassRef in the
						// other direction.
						infoFloInvoiceItem.Name = quickBooksDiscountLineDetailByInvoice.ClassRef?.name;
					}
					else
					{
						string errorMsg = LocalizationMessages.InvoiceInfoFloItemNotFoundForDiscount;
						Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
							errorMsg);
						throw new ApplicationException(errorMsg);
					}

					//With tax
					if (!string.IsNullOrWhiteSpace(quickBooksDiscountLineDetailByInvoice.TaxCodeRef?.name))
					{
						// A tax on the discount line is mapped by name in the same way as Desktop
						// sales line taxes.
						Tax infoFloTax =
							_taxInfoList.FirstOrDefault(e =>
								e.Name.EqualsInvariant(quickBooksDiscountLineDetailByInvoice.TaxCodeRef.name));
						if (infoFloTax == null)
						{
							string errorMsg =
								$"{LocalizationMessages.TaxCodeNotExistForInfoFlo}{quickBooksDiscountLineDetailByInvoice.TaxCodeRef.name}{LocalizationMessages.TaxCodeNotExistForInfoFloPostfix}";
							Logger.LogError(LocalizationMessages.SyncTaskError,
								ConvertDetailsToString(quickBooksInvoice), errorMsg);
							throw new ApplicationException(errorMsg);
						}

						infoFloInvoiceItem.Taxes = new List<InvoiceItemTax>
						{
							new InvoiceItemTax
							{
								Tax = infoFloTax,
							},
						};
					}

					invoiceBase.Items.Add(infoFloInvoiceItem);
				}
			}
			else
			{
				// Get the configured default discount
				InvoiceDiscount infoFloInvoiceDiscount =
					GetInfoFloQuickBooksDiscountList().SingleOrDefault(e => e.IsDefault);
				// SingleOrDefault throws InvalidOperationException when more than one InfoFlo
				// discount is marked default. With no default, any Discount already on an existing
				// invoice is kept.
				if (infoFloInvoiceDiscount != null)
				{
					invoiceBase.Discount = infoFloInvoiceDiscount;
				}
			}

			// Prepare information on Conditions invoice
			IList<InvoiceTerm> invoiceTermList = CacheManager.CacheAndGet(
				"QuickbooksInvoiceConverter_QuickBooksTermList",
				_cacheClearCycle, () =>
					_invoiceTermService.LoadAll(new PageSortFilter()).Data);

			// Invoice deadline initialization
			invoiceBase.Term = null;

			// The term list above is cached in CacheManager under a fixed key rather than in a
			// field, so Initialize does not reset it. Term was cleared before this point, so an
			// old term survives only if it is matched again or chosen as the default.
			if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
			{
				if (!string.IsNullOrWhiteSpace(quickBooksInvoice.Entity.SalesTermRef?.Value))
				{
					// Online invoices reference a term only by id, so the term is fetched from
					// QuickBooks; .Result blocks until that call completes.
					Term onlineTerm =
						quickBooksInvoiceEntityService.GetTerm(quickBooksInvoice.Entity.SalesTermRef
							.Value).Result;
					if (onlineTerm != null)
					{
						string termName = onlineTerm.Name;
						InvoiceTerm invoiceTerm =
							invoiceTermList?.FirstOrDefault(x => x.Name.EqualsInvariant(termName));

						// An unknown term name creates a new InfoFlo term. Its DueDay is parsed
						// from the first AnyIntuitObjects entry, so an entry of 30 gives DueDay
						// 30, and anything missing or unparsable gives 0.
						if (invoiceTerm == null)
						{
							int invoiceTermDueDay = 0;
							if (onlineTerm.AnyIntuitObjects != null && onlineTerm.AnyIntuitObjects.Length > 0 &&
							    onlineTerm.AnyIntuitObjects[0] != null &&
							    int.TryParse(onlineTerm.AnyIntuitObjects[0].ToString(),
								    out int sourceInvoiceTermDueDate))
							{
								invoiceTermDueDay = sourceInvoiceTermDueDate;
							}

							UpdateBag<InvoiceTerm> invoiceBaseUpdateBag = new UpdateBag<InvoiceTerm>
							{
								new InvoiceTerm
								{
									DueDay = invoiceTermDueDay,
									Name = termName,
								},
							};
							IList<InvoiceTerm> invoiceBaseDefaultUpdate =
								_invoiceTermService.Update(invoiceBaseUpdateBag);
							// Cleared after Update, so no read in between can cache the list again
							// without the new term, and every later read finds it.
							CacheManager.Clear("QuickbooksInvoiceConverter_QuickBooksTermList");
							// The new term is picked by name from the list that Update returns.
							invoiceBase.Term =
								invoiceBaseDefaultUpdate.SingleOrDefault(e => e.Name.EqualsInvariant(termName));
						}
						else
						{
							invoiceBase.Term = invoiceTerm;
						}
					}
				}
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(quickBooksInvoice.Entity.SalesTermRef
					    ?.name))
				{
					string termName = quickBooksInvoice.Entity.SalesTermRef
						?.name;
					// Desktop references carry the term name in name and the due-day count in
					// Value. When Value is not an integer, no term is matched or created here, and
					// the default below applies.
					if (int.TryParse(quickBooksInvoice.Entity
						    .SalesTermRef?.Value,
						    out int sourceInvoiceTermDueDate))
					{
						// Unlike the Online branch, SingleOrDefault here throws if two InfoFlo
						// terms share the name.
						InvoiceTerm invoiceTerm =
							invoiceTermList?.SingleOrDefault(x => x.Name.EqualsInvariant(termName));

						if (invoiceTerm == null)
						{
							UpdateBag<InvoiceTerm> invoiceBaseUpdateBag = new UpdateBag<InvoiceTerm>
							{
								new InvoiceTerm
								{
									DueDay = sourceInvoiceTermDueDate,
									Name = termName,
								},
							};
							IList<InvoiceTerm> invoiceBaseDefaultUpdate =
								_invoiceTermService.Update(invoiceBaseUpdateBag);
							// Cleared after Update for the same reason as in the Online branch.
							CacheManager.Clear("QuickbooksInvoiceConverter_QuickBooksTermList");
							invoiceBase.Term =
								invoiceBaseDefaultUpdate.SingleOrDefault(e => e.Name.EqualsInvariant(termName));
						}
						else
						{
							invoiceBase.Term = invoiceTerm;
						}
					}
				}
			}

			// Set conditions if invoice isn't specified 
			if (invoiceBase.Term == null)
			{
				// Falls back to the single default term; more than one default throws, and with
				// none Term stays null.
				invoiceBase.Term =
					invoiceTermList?.SingleOrDefault(
						x => x.IsDefault);
			}

			// Invoice term
			if (invoiceBase.DueDate == DateTime.MinValue)
			{
				// DueDate is derived only when QuickBooks gave none. With a term DueDay of 30 it
				// becomes Date plus 30 days; with no term at all it equals Date.
				invoiceBase.DueDate = invoiceBase.Date.AddDays(invoiceBase.Term?.DueDay ?? 0);
			}

			// Invoice Currency
			string normCurrency = quickBooksInvoice.Entity.CurrencyRef?.Value;
			// Currencies are cached like terms and matched by Code against CurrencyRef.Value.
			IList<Currency> currencyList = CacheManager.CacheAndGet(
				"QuickbooksInvoiceConverter_CurrencyList",
				_cacheClearCycle, () =>
					_currencyService.LoadAll(new PageSortFilter()).Data);
			// The default currency is used when the ref is missing or unknown. DisplayCurrency is
			// filled from it only if the invoice has none yet, so an existing display currency is
			// kept.
			invoiceBase.Currency =
				currencyList?.FirstOrDefault(x => x.Code.EqualsInvariant(normCurrency)) ??
				currencyList?.FirstOrDefault(
					x => x.IsDefault);

			// Displays the default currency
			invoiceBase.DisplayCurrency = invoiceBase.DisplayCurrency ?? invoiceBase.Currency;

			// Invoice status configuration
			IList<InvoiceStatus> invoiceStatusList = CacheManager.CacheAndGet(
				"QuickbooksInvoiceConverter_InvoiceStatusList",
				_cacheClearCycle, () =>
					_invoiceStatusService.LoadAll(new PageSortFilter()).Data);
			// Status is always set to the default status, overwriting the status on an existing
			// invoice; with no default it becomes null.
			invoiceBase.Status = invoiceStatusList?.FirstOrDefault(x => x.IsDefault);

			// Payment method processing
			for (int i = 0; i < quickBooksInvoice.Payments.Count; i++)
			{
				// Payments are paired by position. The InfoFlo payment at the same index is
				// updated in place, and extra QuickBooks payments are appended. InfoFlo payments
				// beyond the QuickBooks count are not removed in this direction.
				Payment currentPayment = quickBooksInvoice.Payments[i];

				// Exact same payment method can use update
				InvoicePayment infoFloPayment = null;

				if (invoiceBase.Payments.Count > i)
				{
					infoFloPayment = invoiceBase.Payments[i];
				}

				infoFloPayment = ConvertFromQuickBooksToInvoicePayment(currentPayment, infoFloPayment);

				if (infoFloPayment == null)
				{
					string errorMsg = LocalizationMessages.InvoicePaymentMethodParseFail;
					Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
						errorMsg);
					throw new ApplicationException(errorMsg);
				}

				if (invoiceBase.Payments.Count > i)
				{
					invoiceBase.Payments[i] = infoFloPayment;
				}
				else
				{
					invoiceBase.Payments.Add(infoFloPayment);
				}
			}

			// infoflo审计
			invoiceBase.ModifiedBy = infoFloUserId;
			// ModifiedOn uses UTC from _dateTime, while CreatedOn on new objects came from the
			// QuickBooks Timestamp.
			invoiceBase.ModifiedOn = _dateTime.UtcNow;

			return invoiceBase;
		}

		/// <summary>
		///     转换Quickbooks账户充值支付方式到Infoflo账户充值支付方式
		/// </summary>
		/// <param name="quickBooksPayment">Quickbooks账户充值</param>
		/// <param name="infoFloPayment">保存</param>
		/// <returns>Infoflo账户充值支付方式</returns>
		private InvoicePayment ConvertFromQuickBooksToInvoicePayment(Payment quickBooksPayment,
			InvoicePayment infoFloPayment = null)
		{
			// A missing target is created fresh; an existing one keeps every field this method
			// does not set.
			if (infoFloPayment == null)
			{
				infoFloPayment = new InvoicePayment();
			}

			// Lines can only be used for one payment
			if (quickBooksPayment.Line?.Length != 1)
			{
				string errorMsg = LocalizationMessages.PaymentLinesInvalid;
				Logger.LogError(LocalizationMessages.PaymentSyncTaskError, ConvertDetailsToString(quickBooksPayment), errorMsg);
				throw new ApplicationException(errorMsg);
			}

			Line quickBooksPaymentLine = quickBooksPayment.Line[0];
			if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
			{
				// Online payments must be linked to a transaction. An empty LinkedTxn array fails,
				// while a null array compares as not equal to 0 and passes.
				if (quickBooksPaymentLine.LinkedTxn?.Length == 0)
				{
					string errorMsg = LocalizationMessages.PaymentLinkInvalid;
					Logger.LogError(LocalizationMessages.PaymentSyncTaskError, ConvertDetailsToString(quickBooksPayment),
						errorMsg);
					throw new ApplicationException(errorMsg);
				}
			}

			// Amount comes from the single line, not from the payment's TotalAmt, and the
			// description is always the same localized text.
			infoFloPayment.Amount = quickBooksPaymentLine.Amount;
			infoFloPayment.Date = quickBooksPayment.TxnDate;
			infoFloPayment.Description = LocalizationMessages.PaymentDescription;

			// QBO processing - reverse query QBO payment method naming
			string qboPaymentMethodName = "";
			// Online refs hold a payment method id, so the name is found through the QuickBooks
			// payment method list, loaded on first need unless preset. A missing ref gives a null
			// name, which fails the check below.
			if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
			{
				string qboPaymentMethodRef = quickBooksPayment.PaymentMethodRef?.Value;
				if (qboPaymentMethodRef != null)
				{
					if (_quickBooksPaymentMethodList == null)
					{
						_quickBooksPaymentMethodList =
							Helper.FindAll<PaymentMethod>(quickBooksInvoiceEntityService.ServiceContext,
								new PaymentMethod(), 1, 100);
					}

					PaymentMethod qboPaymentMethod =
						_quickBooksPaymentMethodList.FirstOrDefault(e => e.Id == qboPaymentMethodRef);

					if (qboPaymentMethod == null)
					{
						string errorMsg = $"{LocalizationMessages.PaymentMethodError}{qboPaymentMethodRef}";
						Logger.LogError(LocalizationMessages.PaymentSyncTaskError, ConvertDetailsToString(quickBooksPayment),
							errorMsg);
						throw new ApplicationException(errorMsg);
					}

					qboPaymentMethodName = qboPaymentMethod.Name;
				}
				else
				{
					qboPaymentMethodName = null;
				}
			}
			else if (GetQuickBooksAccountType() == AccountType.QuickBooksDesktop)
			{
				// Desktop refs already carry the payment method name.
				qboPaymentMethodName = quickBooksPayment.PaymentMethodRef.name;
			}

			// Both branches meet here: the InfoFlo payment method is matched by this name, so a
			// blank name fails.
			if (string.IsNullOrWhiteSpace(qboPaymentMethodName))
			{
				string errorMsg = LocalizationMessages.PaymentMethodNameError;
				Logger.LogError(LocalizationMessages.PaymentSyncTaskError, ConvertDetailsToString(quickBooksPayment), errorMsg);
				throw new ApplicationException(errorMsg);
			}

			// InfoFlo processing
			if (_infoFloQuickBooksPaymentMethodList == null)
			{
				// InfoFlo payment methods are loaded once per Initialize and matched by name.
				_infoFloQuickBooksPaymentMethodList = _invoicePaymentMethodService.LoadAll(new PageSortFilter())
					.Data;
			}

			InvoicePaymentMethod infoFloPaymentMethod = _infoFloQuickBooksPaymentMethodList.FirstOrDefault(e =>
				e.Name.EqualsInvariant(qboPaymentMethodName));

			if (infoFloPaymentMethod == null)
			{
				string errorMsg = $"{LocalizationMessages.PaymentMethodNotFoundByName}{qboPaymentMethodName}";
				Logger.LogError(LocalizationMessages.PaymentSyncTaskError, ConvertDetailsToString(quickBooksPayment), errorMsg);
				throw new ApplicationException(errorMsg);
			}

			infoFloPayment.PaymentMethod = infoFloPaymentMethod;

			return infoFloPayment;
		}

		/// <summary>
		///     QuickBooks发票详情
		/// </summary>
		/// <param name="quickBooksInvoice">QuickBooks发票</param>
		/// <returns>详情文本</returns>
		private string ConvertDetailsToString(QuickBooksInvoice quickBooksInvoice)
		{
			// Builds the detail text for error logs; without an entity only the class name is
			// returned, so building the log text does not dereference a null Entity.
			if (quickBooksInvoice?.Entity == null)
			{
				return GetType().Name;
			}

			return string.Format(LocalizationMessages.QuickBooksInvoiceDetailsFormat, GetType().Name,
				       quickBooksInvoice.InvoiceType) + LocalizationMessages.QuickBooksInvoiceDocNumberLabel +
			       quickBooksInvoice.Entity.DocNumber + LocalizationMessages.DetailsSuffix;
		}

		/// <summary>
		///     转换Infoflo发票到Quickbooks发票
		/// </summary>
		/// <param name="invoiceBase">Infoflo发票</param>
		/// <param name="quickBooksInvoice">保存时不为null,另存为时可能为null</param>
		/// <returns>QuickBooks发票</returns>
		internal QuickBooksInvoice ConvertFromInfoFloToQuickBooks(InvoiceBase invoiceBase,
			QuickBooksInvoice quickBooksInvoice = null)
		{
			if (invoiceBase == null)
			{
				Logger.LogError(LocalizationMessages.NothingSyncInvoice);
				throw new ApplicationException(LocalizationMessages.NothingSyncInvoice);
			}

			// Data initialization
			if (quickBooksInvoice == null)
			{
				// A new wrapper gets an Intuit Invoice with Deposit 0, or an Intuit Estimate,
				// according to the InfoFlo Type. InvoiceType is set alongside so that later type
				// checks read the right wrapper.
				quickBooksInvoice = new QuickBooksInvoice();
				if (invoiceBase.Type == PELDEBEX.ServerCluster.Module.InvoiceType.Invoice)
				{
					quickBooksInvoice.Invoice = new Intuit.Ipp.Data.Invoice
					{
						Deposit = 0,
						DepositSpecified = true
					};
					quickBooksInvoice.InvoiceType = InvoiceType.Invoice;
				}
				else if (invoiceBase.Type == PELDEBEX.ServerCluster.Module.InvoiceType.Estimate)
				{
					quickBooksInvoice.Estimate = new Intuit.Ipp.Data.Estimate();
					quickBooksInvoice.InvoiceType = InvoiceType.Estimate;
				}

				// These are defaults for new objects only. Print status, email status and a zero
				// balance are sent, while ApplyTaxAfterDiscount stays unsent because its Specified
				// flag is false.
				quickBooksInvoice.Entity.ApplyTaxAfterDiscount = false;
				quickBooksInvoice.Entity.ApplyTaxAfterDiscountSpecified = false;
				quickBooksInvoice.Entity.PrintStatus = PrintStatusEnum.NotSet;
				quickBooksInvoice.Entity.PrintStatusSpecified = true;
				quickBooksInvoice.Entity.EmailStatus = EmailStatusEnum.NotSet;
				quickBooksInvoice.Entity.EmailStatusSpecified = true;
				quickBooksInvoice.Entity.Balance = 0;
				quickBooksInvoice.Entity.BalanceSpecified = true;
			}

			// Contacts or Company of Invoices
			if (_infoFloQuickBooksCustomerDictionaryMatrix == null)
			{
				// Same lazy build as in the QuickBooks-to-InfoFlo direction, so whichever
				// direction runs first after Initialize fills both dictionaries.
				IList<QuickBooksContactHeaderPair> contactHeaderPairList =
					GetQuickBooksAccountType() == AccountType.QuickBooksDesktop
						? _quickBooksDesktopContactHeaderPairRepositoryService.LoadAllHeaderPairs(
							GetQuickBooksAccountType())
						: _quickBooksOnlineContactHeaderPairRepositoryService.LoadAllHeaderPairs(
							GetQuickBooksAccountType());
				_infoFloQuickBooksCustomerDictionaryMatrix = new Dictionary<string, Guid>();
				_infoFloQuickBooksContactDictionaryMatrix = new Dictionary<Guid, string>();
				foreach (var contactHeaderPair in contactHeaderPairList)
				{
					if (!contactHeaderPair.ExternalId.IsDefault() &&
					    contactHeaderPair.InfoFloId != Guid.Empty)
					{
						_infoFloQuickBooksCustomerDictionaryMatrix.Add(contactHeaderPair.ExternalId,
							contactHeaderPair.InfoFloId);
						_infoFloQuickBooksContactDictionaryMatrix.Add(contactHeaderPair.InfoFloId,
							contactHeaderPair.ExternalId);
					}
				}
			}

			// Invoice must have a contact or company
			if (invoiceBase.ContactId == Guid.Empty && invoiceBase.CompanyId == Guid.Empty)
			{
				// An invoice with neither a contact nor a company has no QuickBooks customer to
				// attach to.
				string errorMsg = LocalizationMessages.InvoiceNumberPrefix + invoiceBase.InvoiceNumber +
				                  LocalizationMessages.InvoiceContactOrCompanyNotSet;
				Logger.LogError(LocalizationMessages.SyncInvoiceError, errorMsg);
				throw new ApplicationException(errorMsg);
			}

			// Invoice Customer
			InfoFloCustomer infoFloCustomer = null;
			string quickBooksCustomerId = null;
			// The contact takes priority. With both ids set but only the company synced, the
			// contact lookup finds nothing and the company is used. Both lookups go through the
			// InfoFlo-to-QuickBooks matrix, and the customer record is loaded only after an id is
			// found.
			if (invoiceBase.ContactId != Guid.Empty)
			{
				_infoFloQuickBooksContactDictionaryMatrix.TryGetValue(invoiceBase.ContactId, out quickBooksCustomerId);
				if (!string.IsNullOrWhiteSpace(quickBooksCustomerId))
				{
					infoFloCustomer = _infoFloCustomerService.Get(CustomerType.Contact, invoiceBase.ContactId);
				}
			}

			if (string.IsNullOrWhiteSpace(quickBooksCustomerId) && invoiceBase.CompanyId != Guid.Empty)
			{
				_infoFloQuickBooksContactDictionaryMatrix.TryGetValue(invoiceBase.CompanyId, out quickBooksCustomerId);
				if (!string.IsNullOrWhiteSpace(quickBooksCustomerId))
				{
					infoFloCustomer = _infoFloCustomerService.Get(CustomerType.Company, invoiceBase.CompanyId);
				}
			}

			// Fails when neither id maps to a QuickBooks customer or when the InfoFlo customer
			// record could not be loaded.
			if (string.IsNullOrWhiteSpace(quickBooksCustomerId) || infoFloCustomer == null)
			{
				string errorMsg =
					string.Format(LocalizationMessages.InvoiceContactNotSyncedFormat, invoiceBase.Id,
						invoiceBase.ContactId) +
					string.Format(LocalizationMessages.InvoiceCompanyNotSyncedFormat, invoiceBase.CompanyId);
				Logger.LogError(LocalizationMessages.InvoiceCustomerSyncError, ConvertDetailsToString(invoiceBase),
					errorMsg);
				throw new ApplicationException(errorMsg);
			}

			// Customer name - Bill to
			string customerName = LocalizationMessages.DefaultCustomerName;
			// The name starts as a localized default and is replaced by the contact's or company's
			// ToString result when that object is present.
			if (infoFloCustomer.CustomerType == CustomerType.Contact)
			{
				customerName = infoFloCustomer.Contact?.Contact?.ToString() ?? customerName;
			}
			else if (infoFloCustomer.CustomerType == CustomerType.Company)
			{
				customerName = infoFloCustomer.Company?.Company?.ToString() ?? customerName;
			}

			quickBooksInvoice.Entity.CustomerRef = new ReferenceType
			{
				name = customerName,
				Value = quickBooksCustomerId
			};
			quickBooksInvoice.Entity.DocNumber = invoiceBase.InvoiceNumber;
			// TotalAmtSpecified false keeps TotalAmt out of the serialized request.
			quickBooksInvoice.Entity.TotalAmtSpecified = false;
			quickBooksInvoice.Entity.PrivateNote = invoiceBase.Memo;
			// BillEmail is always replaced, even when EmailAddress is null.
			quickBooksInvoice.Entity.BillEmail = new Intuit.Ipp.Data.EmailAddress
			{
				Address = invoiceBase.EmailAddress,
				Default = true,
				DefaultSpecified = true
			};

			// Invoice term
			if (_quickBooksTermList == null)
			{
				_quickBooksTermList = quickBooksInvoiceEntityService.LoadAllInvoiceTerm();
			}

			// Terms are matched with ==, an exact case-sensitive comparison. SingleOrDefault
			// throws on duplicate QuickBooks term names, and with no match SalesTermRef keeps its
			// existing value.
			Term quickBooksTerm = _quickBooksTermList.SingleOrDefault(e => e.Name == invoiceBase.Term?.Name);
			if (quickBooksTerm != null)
			{
				quickBooksInvoice.Entity.SalesTermRef = new ReferenceType
				{
					Value = quickBooksTerm.Id
				};
			}

			// Prepare QuickBooks items and tax codes
			if (_quickBooksItemList == null)
			{
				// QuickBooks items and tax codes are loaded once per Initialize; the tax code list
				// may already be filled by the other direction.
				_quickBooksItemList = quickBooksInvoiceEntityService.LoadAllInvoiceItem();
			}

			if (_quickBooksTaxCodeList == null)
			{
				_quickBooksTaxCodeList = quickBooksInvoiceEntityService.LoadAllTaxCode();
			}

			List<Line> quickBooksLines = new List<Line>();
			// An invoice without items still gets one description-only line with amount 0, so the
			// Line array is not empty.
			if (invoiceBase.Items.Count == 0)
			{
				quickBooksLines.Add(new Line
				{
					Description = LocalizationMessages.EmptyInvoiceLineDescription,
					Amount = 0,
					AmountSpecified = true,
					DetailType = LineDetailTypeEnum.DescriptionOnly,
					DetailTypeSpecified = true
				});
			}

			// isTaxed sets GlobalTaxCalculation after the loop and gates the Desktop tax codes on
			// sales and discount lines.
			bool isTaxed = false;
			int lineNumber = 0;
			foreach (InvoiceItem invoiceItem in invoiceBase.Items)
			{
				Item quickBooksItem;
				TaxCode quickBooksTaxCode = null;
				if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
				{
					// Online lines must reference an existing QuickBooks item with exactly the
					// item's name. An unknown name fails the conversion, and duplicate names make
					// SingleOrDefault throw.
					quickBooksItem = _quickBooksItemList.SingleOrDefault(e => e.Name == invoiceItem.Name);
					if (quickBooksItem == null)
					{
						string errorMsg = LocalizationMessages.QuickBooksItemNotFound + invoiceItem.Name;
						Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
							errorMsg);
						throw new ApplicationException(errorMsg);
					}

					if (invoiceItem.Taxes?.Count > 0)
					{
						string taxName = invoiceItem.Taxes[0].Tax.Name;
						// Only an item's first tax is mapped, by name, to a QuickBooks tax code.
						quickBooksTaxCode = _quickBooksTaxCodeList.FirstOrDefault(e => e.Name.EqualsInvariant(taxName));
						// Once any item is taxed, isTaxed stays true for every later item.
						isTaxed = true;
					}
				}
				else
				{
					// Desktop items are referenced by name alone, with an empty Id.
					quickBooksItem = new Item
					{
						Id = "",
						Name = invoiceItem.Name
					};

					if (invoiceItem.Taxes?.Count > 0)
					{
						string taxName = invoiceItem.Taxes[0].Tax.Name;
						quickBooksTaxCode = _quickBooksTaxCodeList.FirstOrDefault(e => e.Name.EqualsInvariant(taxName));
						isTaxed = true;
					}
				}

				lineNumber++;
				// Only non-negative prices become sales lines. The discount branch below is
				// Desktop only, so for Online a negative item produces no line at all.
				if (invoiceItem.UnitPrice >= 0)
				{
					// Amount is Quantity times UnitPrice, e.g. 3 at 12.50 gives 37.50; the price
					// itself also goes into the detail as the UnitPrice choice.
					Line salesLine = new Line
					{
						Id = lineNumber.ToString(),
						LineNum = lineNumber.ToString(),
						Description = invoiceItem.Description,
						Amount = invoiceItem.Quantity * invoiceItem.UnitPrice,
						AmountSpecified = true,
						DetailType = LineDetailTypeEnum.SalesItemLineDetail,
						DetailTypeSpecified = true
					};

					SalesItemLineDetail salesItemLineDetail = new SalesItemLineDetail
					{
						Qty = invoiceItem.Quantity,
						QtySpecified = true,
						AnyIntuitObject = invoiceItem.UnitPrice,
						ItemElementName = ItemChoiceType.UnitPrice,
						ItemRef = new ReferenceType
						{
							name = quickBooksItem.Name,
							Value = quickBooksItem.Id
						}
					};

					if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
					{
						// Every Online sales line gets a tax code: the mapped one, or else
						// whatever FindOrAdd returns for a blank TaxCode.
						if (quickBooksTaxCode == null)
						{
							quickBooksTaxCode = GetQuickBooksInvoiceEntityServiceOnline().FindOrAdd(new TaxCode());
						}

						if (quickBooksTaxCode != null)
						{
							salesItemLineDetail.TaxCodeRef = new ReferenceType
							{
								name = quickBooksTaxCode.Name,
								Value = quickBooksTaxCode.Id
							};
						}
					}
					else if (isTaxed && invoiceItem.Taxes?.Count > 0)
					{
						// Desktop lines carry a tax code only when the item has a tax. A tax name
						// with no matching QuickBooks code throws a plain Exception rather than an
						// ApplicationException.
						if (quickBooksTaxCode != null)
						{
							salesItemLineDetail.TaxCodeRef = new ReferenceType
							{
								name = quickBooksTaxCode.Name,
								Value = quickBooksTaxCode.Id
							};
						}
						else
						{
							throw new Exception(string.Format(LocalizationMessages.TaxCodeNotFoundFormat,
								                    quickBooksInvoice) + LocalizationMessages.TaxCodeNotFoundSeparator +
							                    invoiceItem.Taxes[0].Tax.Name);
						}
					}

					salesLine.AnyIntuitObject = salesItemLineDetail;
					quickBooksLines.Add(salesLine);
				}

				// Negative items are discounts for QuickBooks Desktop
				if (invoiceItem.UnitPrice < 0 && GetQuickBooksAccountType() == AccountType.QuickBooksDesktop)
				{
					// Desktop negative items become discount lines and reuse the current
					// lineNumber.
					AddQuickBooksDiscountLine(invoiceBase, quickBooksInvoice, isTaxed, lineNumber, invoiceItem,
						quickBooksLines);
				}
			}

			// Invoice discount
			if (invoiceBase.Discount?.Value > 0 && GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
			{
				// An Online invoice discount with a positive value becomes one trailing discount
				// line, numbered after the items and carrying both the amount and the percent
				// form.
				lineNumber++;
				Line discountLine = new Line
				{
					Id = lineNumber.ToString(),
					LineNum = lineNumber.ToString(),
					Description = invoiceBase.Discount.Type == InvoiceDiscountType.Percentage
						? "Discount"
						: "Discount",
					Amount = GetDiscountAmount(invoiceBase),
					AmountSpecified = true,
					DetailType = LineDetailTypeEnum.DiscountLineDetail,
					DetailTypeSpecified = true,
					AnyIntuitObject = new DiscountLineDetail
					{
						PercentBased = invoiceBase.Discount.Type == InvoiceDiscountType.Percentage,
						DiscountPercent = GetDiscountPercent(invoiceBase),
						DiscountPercentSpecified = true,
						PercentBasedSpecified = true
					}
				};
				quickBooksLines.Add(discountLine);
			}

			// The whole Line array is replaced, so lines on an existing QuickBooks invoice are not
			// merged.
			quickBooksInvoice.Entity.Line = quickBooksLines.ToArray();
			// TotalTax is set to 0 but not marked Specified, so it is left out of the request.
			quickBooksInvoice.Entity.TxnTaxDetail = new TxnTaxDetail
			{
				TotalTax = 0,
				TotalTaxSpecified = false
			};
			// Tax inclusive is chosen once any item carried a tax; otherwise NotApplicable is
			// sent, and the reverse direction reads that value to skip Online line taxes.
			quickBooksInvoice.Entity.GlobalTaxCalculation = isTaxed
				? GlobalTaxCalculationEnum.TaxInclusive
				: GlobalTaxCalculationEnum.NotApplicable;
			quickBooksInvoice.Entity.GlobalTaxCalculationSpecified = true;
			quickBooksInvoice.Entity.TxnDate = invoiceBase.Date;
			quickBooksInvoice.Entity.TxnDateSpecified = true;

			// The due date goes to DueDate for invoices and to ExpirationDate for estimates,
			// mirroring the reverse direction.
			if (invoiceBase.Type == PELDEBEX.ServerCluster.Module.InvoiceType.Invoice)
			{
				quickBooksInvoice.Invoice.DueDate = invoiceBase.DueDate;
				quickBooksInvoice.Invoice.DueDateSpecified = true;
			}
			else if (invoiceBase.Type == PELDEBEX.ServerCluster.Module.InvoiceType.Estimate)
			{
				quickBooksInvoice.Estimate.ExpirationDate = invoiceBase.DueDate;
				quickBooksInvoice.Estimate.ExpirationDateSpecified = true;
			}

			// Payment processing
			for (int i = 0; i < invoiceBase.Payments.Count; i++)
			{
				// Payments are paired by index as in the reverse direction, and the QuickBooks
				// payment at the same position is updated.
				InvoicePayment invoicePayment = invoiceBase.Payments[i];
				Payment quickBooksPayment = null;

				if (quickBooksInvoice.Payments.Count > i)
				{
					quickBooksPayment = quickBooksInvoice.Payments[i];
				}

				quickBooksPayment =
					ConvertFromInvoicePaymentToQuickBooks(invoicePayment, quickBooksInvoice.Entity, quickBooksPayment);

				if (quickBooksPayment == null)
				{
					string errorMsg = LocalizationMessages.QuickBooksPaymentParseFail;
					Logger.LogError(LocalizationMessages.SyncTaskError, ConvertDetailsToString(quickBooksInvoice),
						errorMsg);
					throw new ApplicationException(errorMsg);
				}

				if (quickBooksInvoice.Payments.Count > i)
				{
					quickBooksInvoice.Payments[i] = quickBooksPayment;
				}
				else
				{
					quickBooksInvoice.Payments.Add(quickBooksPayment);
				}
			}

			// Payments no longer present are removed
			for (int i = quickBooksInvoice.Payments.Count() - 1; i >= invoiceBase.Payments.Count; i--)
			{
				// Walking down from the end keeps indices valid while RemoveAt shifts later items.
				// With 3 QuickBooks payments and 1 InfoFlo payment, indices 2 then 1 move to
				// RemovedPayments, leaving one.
				Payment removedPayment = quickBooksInvoice.Payments[i];
				quickBooksInvoice.RemovedPayments.Add(removedPayment);
				quickBooksInvoice.Payments.RemoveAt(i);
			}

			return quickBooksInvoice;
		}

		/// <summary>
		///     添加QuickBooks Desktop折扣行
		/// </summary>
		/// <param name="invoiceBase">Infoflo发票</param>
		/// <param name="quickBooksInvoice">QuickBooks发票</param>
		/// <param name="isTaxed">是否含税</param>
		/// <param name="lineNumber">行号</param>
		/// <param name="invoiceItem">折扣项</param>
		/// <param name="quickBooksLines">QuickBooks行列表</param>
		private void AddQuickBooksDiscountLine(InvoiceBase invoiceBase, QuickBooksInvoice quickBooksInvoice,
			bool isTaxed, int lineNumber, InvoiceItem invoiceItem, IList<Line> quickBooksLines)
		{
			// PercentBased is false because the amount is the item's own negative unit price. The
			// item name goes into ClassRef, which the reverse direction reads back as the item
			// name.
			DiscountLineDetail discountLineDetail = new DiscountLineDetail
			{
				PercentBased = false,
				ClassRef = new ReferenceType
				{
					name = invoiceItem.Name
				}
			};

			if (isTaxed && invoiceItem.Taxes?.Count > 0)
			{
				// The discount line takes the discount item's own tax; an untaxed discount item is
				// sent without a tax code.
				string taxName = invoiceItem.Taxes[0].Tax.Name;
				TaxCode quickBooksTaxCode = _quickBooksTaxCodeList.FirstOrDefault(e => e.Name.EqualsInvariant(taxName));
				if (quickBooksTaxCode != null)
				{
					discountLineDetail.TaxCodeRef = new ReferenceType
					{
						name = quickBooksTaxCode.Name,
						Value = quickBooksTaxCode.Id
					};
				}
				else
				{
					throw new Exception(string.Format(LocalizationMessages.TaxCodeNotFoundFormat, quickBooksInvoice) +
					                    LocalizationMessages.TaxCodeNotFoundSeparator +
					                    invoiceItem.Taxes[0].Tax.Name);
				}
			}

			// The line takes the negative UnitPrice as Amount and ignores Quantity, so an item of
			// quantity 2 at -5 gives Amount -5. Unlike sales lines, it has no LineNum.
			Line discountLine = new Line
			{
				Id = lineNumber.ToString(),
				Amount = invoiceItem.UnitPrice,
				AmountSpecified = true,
				DetailType = LineDetailTypeEnum.DiscountLineDetail,
				DetailTypeSpecified = true,
				Description = invoiceItem.Description,
				AnyIntuitObject = discountLineDetail
			};
			quickBooksLines.Add(discountLine);
		}

		/// <summary>
		///     折扣百分比
		/// </summary>
		/// <param name="invoiceBase">Infoflo发票</param>
		/// <returns>折扣百分比</returns>
		private static decimal GetDiscountPercent(InvoiceBase invoiceBase)
		{
			// Percentage discounts pass through unchanged. Value discounts are converted against
			// SubTotal: 25 off a SubTotal of 250 gives 25 * 100 / 250 = 10. A SubTotal of 0 raises
			// DivideByZeroException for value discounts.
			if (invoiceBase.Discount.Type == InvoiceDiscountType.Percentage)
			{
				return invoiceBase.Discount.Value;
			}

			return invoiceBase.Discount.Value * 100 / invoiceBase.SubTotal;
		}

		/// <summary>
		///     折扣金额
		/// </summary>
		/// <param name="invoiceBase">Infoflo发票</param>
		/// <returns>折扣金额</returns>
		private static decimal GetDiscountAmount(InvoiceBase invoiceBase)
		{
			// A value discount already is the amount and passes through unchanged.
			if (invoiceBase.Discount.Type == InvoiceDiscountType.Value)
			{
				return invoiceBase.Discount.Value;
			}

			// The percent is applied to SubTotal, as GetDiscountPercent divides by it, e.g. 10
			// percent of a SubTotal of 250 gives 10 / 100 * 250 = 25.
			return invoiceBase.Discount.Value / 100 * invoiceBase.SubTotal;
		}

		/// <summary>
		///     QuickBooks付款详情
		/// </summary>
		/// <param name="quickBooksPayment">QuickBooks付款</param>
		/// <returns>详情文本</returns>
		private string ConvertDetailsToString(Payment quickBooksPayment)
		{
			// Payments appear in log text by PaymentRefNum; a null payment yields only the class
			// name.
			if (quickBooksPayment == null)
			{
				return GetType().Name;
			}

			return GetType().Name + LocalizationMessages.PaymentRefNumLabel + quickBooksPayment.PaymentRefNum +
			       LocalizationMessages.DetailsSuffix;
		}

		/// <summary>
		///     转换Infoflo发票付款到QuickBooks付款
		/// </summary>
		/// <param name="invoicePayment">Infoflo发票付款</param>
		/// <param name="salesTransaction">QuickBooks发票实体</param>
		/// <param name="quickBooksPayment">保存时不为null,另存为时可能为null</param>
		/// <returns>QuickBooks付款</returns>
		private Payment ConvertFromInvoicePaymentToQuickBooks(InvoicePayment invoicePayment,
			SalesTransaction salesTransaction, Payment quickBooksPayment = null)
		{
			if (invoicePayment == null)
			{
				Logger.LogError(LocalizationMessages.NothingSyncPayment);
				throw new ApplicationException(LocalizationMessages.NothingSyncPayment);
			}

			if (quickBooksPayment == null)
			{
				// A new payment gets DepositToAccountRef from a localized setting, while an
				// existing payment keeps its deposit account.
				quickBooksPayment = new Payment
				{
					DepositToAccountRef = new ReferenceType
					{
						Value = LocalizationMessages.PaymentDepositAccountId
					}
				};
			}

			// Payments with several lines are kept as they are
			if (quickBooksPayment.Line?.Length > 1)
			{
				return quickBooksPayment;
			}

			// Online payments reference a QuickBooks payment method by id, found under the InfoFlo
			// method's name in the lazily loaded list. Desktop payments reference the method by
			// name only.
			if (GetQuickBooksAccountType() == AccountType.QuickBooksOnline)
			{
				PaymentMethod quickBooksPaymentMethod = GetQuickBooksPaymentMethodList()
					.FirstOrDefault(e => e.Name.EqualsInvariant(invoicePayment.PaymentMethod.Name));
				if (quickBooksPaymentMethod == null)
				{
					string errorMsg = LocalizationMessages.PaymentMethodNotFoundByName +
					                  invoicePayment.PaymentMethod.Name +
					                  LocalizationMessages.PaymentMethodNotFoundPostfix;
					Logger.LogError(LocalizationMessages.SyncInvoiceError, errorMsg);
					throw new ApplicationException(errorMsg);
				}

				quickBooksPayment.PaymentMethodRef = new ReferenceType
				{
					Value = quickBooksPaymentMethod.Id
				};
			}
			else
			{
				quickBooksPayment.PaymentMethodRef = new ReferenceType
				{
					name = invoicePayment.PaymentMethod.Name
				};
			}

			// The customer is copied from the sales transaction, so its CustomerRef must already
			// be set, as ConvertFromInfoFloToQuickBooks does before it converts payments.
			quickBooksPayment.CustomerRef = new ReferenceType
			{
				Value = salesTransaction.CustomerRef.Value
			};
			quickBooksPayment.TotalAmt = invoicePayment.Amount;
			quickBooksPayment.TotalAmtSpecified = true;
			quickBooksPayment.UnappliedAmtSpecified = false;

			// Each payment is applied wholly to this transaction: one line for the full amount,
			// linked to the transaction's Id, replaces any existing lines.
			LinkedTxn linkedTxn = new LinkedTxn
			{
				TxnId = salesTransaction.Id,
				TxnType = LocalizationMessages.PaymentLinkedTxnType
			};
			Line paymentLine = new Line
			{
				Amount = invoicePayment.Amount,
				AmountSpecified = true,
				DetailType = LineDetailTypeEnum.PaymentLineDetail,
				DetailTypeSpecified = true
			};
			quickBooksPayment.Line = new[] { paymentLine };
			quickBooksPayment.Line[0].LinkedTxn = new[] { linkedTxn };
			quickBooksPayment.TxnDate = invoicePayment.Date;
			quickBooksPayment.TxnDateSpecified = true;

			return quickBooksPayment;
		}

		/// <summary>
		///     QuickBooks支付方式列表
		/// </summary>
		/// <returns>支付方式列表</returns>
		private IEnumerable<PaymentMethod> GetQuickBooksPaymentMethodList()
		{
			// Uses the same lazy load and the same field as the Online branch of
			// ConvertFromQuickBooksToInvoicePayment, so either path fills the list for the other.
			return _quickBooksPaymentMethodList
			       ?? (_quickBooksPaymentMethodList =
				       Helper.FindAll<PaymentMethod>(quickBooksInvoiceEntityService.ServiceContext,
					       new PaymentMethod(), 1, 100));
		}

		/// <summary>
		///     Infoflo发票详情
		/// </summary>
		/// <param name="invoiceBase">Infoflo发票</param>
		/// <returns>详情文本</returns>
		private string ConvertDetailsToString(InvoiceBase invoiceBase)
		{
			// InfoFlo invoices appear in log text by type and number; a null invoice yields only
			// the class name.
			if (invoiceBase == null)
			{
				return GetType().Name;
			}

			return string.Format(LocalizationMessages.InfoFloInvoiceDetailsFormat, GetType().Name, invoiceBase.Type,
				invoiceBase.InvoiceNumber);
		}

		#endregion Internal Method
	}
}
