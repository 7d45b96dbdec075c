/*
 * Provides invoice and estimate storage through a remote HTTP agent, converting between the
 * agent's flat JSON records and Intuit.Ipp sales-transaction objects. Initialize must run first,
 * because it builds the shared HttpClient that every request method uses; Dispose releases that
 * client. Get reads one agent record and maps it to an Estimate or Invoice plus its payments
 * through BuildAgentToEntityInvoice. Save (POST) and Update (PUT) flatten the entity with
 * BuildEntityToAgentInvoice, send it to the same INV route, and copy the returned id, mapped
 * entity and modification time back onto the caller's object. Several members throw
 * NotSupportedException or return empty or null results.
 */
namespace PELDEBEX.ServerCluster.Sync.QuickBooks
{
    using System;
    using Intuit.Ipp.Data;
    using System.Linq;
    using PELDEBEX.Utils.Web;
    using Intuit.Ipp.Core;
    using System.Net.Http;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class QuickBooksDesktopInvoiceEntityService : IQuickBooksDesktopInvoiceEntityService, IQuickBooksInvoiceEntityService, IQuickBooksEntityService<QuickBooksInvoice>, IDisposable
	{
		public ServiceContext ServiceContext { get; set; }

		private readonly IHttpClientFactory httpClientFactory;
		/// <summary>
		/// Null until Initialize runs; every request method dereferences it, so calling them
		/// earlier throws NullReferenceException.
		/// </summary>
		private HttpClient httpClient;

		public QuickBooksDesktopInvoiceEntityService(IHttpClientFactory factory)
		{
			this.httpClientFactory = factory;
		}

		public void Initialize(QuickBooksDesktopConfig config)
		{
			// Blocks on the factory's asynchronous build so Initialize can stay synchronous;
			// GetAwaiter().GetResult() rethrows the build's own exception rather than an
			// AggregateException.
			httpClient = httpClientFactory.BuildHttpClient(config).GetAwaiter().GetResult();
		}

		public async Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(DateTime modifiedAfter)
		{
			// modifiedAfter is inserted into the query in DateTime's default string form; the JSON
			// array in the response is read as a JToken and then converted into header objects.
			using (var response = await httpClient.GetAsync($"INV?searchDate={modifiedAfter}"))
			{
				response.EnsureSuccessResponse();

				return (await response.Content.ReadAsAsync<JToken>()).ToObject<List<QuickBooksInvoiceHeader>>();
			}
		}

		public Task<IList<QuickBooksInvoiceHeader>> LoadAllHeaders(IList<string> invoiceIds)
		{
			// Lookup by an id list is not available through this agent, so callers have to use the
			// date-based overload.
			throw new System.NotSupportedException();
		}

		public async Task<QuickBooksInvoice> Get(string id)
		{
			using (var response = await httpClient.GetAsync($"INV?searchId={id}"))
			{
				response.EnsureSuccessResponse();

				var result = await response.Content.ReadAsAsync<QuickBooksInvoiceAgent>();

				// Only id, type and modification time are set here; the switch below fills the
				// Estimate or Invoice slot.
				var invoiceResult = new QuickBooksInvoice
				{
					Id = result.Id,
					InvoiceType = result.InvoiceType,
					Timestamp = result.ModifiedOn
				};

				// Exactly one of Estimate or Invoice is filled, chosen by InvoiceType; any other
				// type returns null before payments are mapped.
				switch (result.InvoiceType)
				{
					case InvoiceType.Estimate:
						{
							invoiceResult.Estimate = (Estimate)BuildAgentToEntityInvoice(result, new Estimate());

							break;
						}
					case InvoiceType.Invoice:
						{
							invoiceResult.Invoice = (Intuit.Ipp.Data.Invoice)BuildAgentToEntityInvoice(result, new Intuit.Ipp.Data.Invoice());

							break;
						}
					default:
						return null;
				}

				invoiceResult.Payments = new List<Payment>();

				// Each agent payment becomes a Payment with one Line holding the amount and one
				// LinkedTxn pointing at the invoice id. BuildEntityToAgentInvoice reads back
				// Line[0] and LinkedTxn[0], so this one-line shape must be kept.
				foreach (var item in result.Payments)
				{
					var p = new Payment();

					p.Id = item.Id;

					var transaction = new List<Intuit.Ipp.Data.Line>();
					var transactionItem = new Intuit.Ipp.Data.Line();

					transactionItem.Amount = item.Amount;

					transaction.Add(transactionItem);

					p.Line = transaction.ToArray();
					p.TxnDate = item.Date;

					p.PaymentMethodRef = new ReferenceType();
					p.PaymentMethodRef.name = item.PaymentMethodName;

					p.CustomerRef = new ReferenceType();
					p.CustomerRef.Value = item.CustomerId;

					var linkTxns = new List<LinkedTxn>();

					var linkTxn = new LinkedTxn();

					linkTxn.TxnId = item.InvoiceId;

					linkTxns.Add(linkTxn);

					// The linked transaction is attached to the line, not to the payment, which is
					// where the reverse mapping looks for it.
					transactionItem.LinkedTxn = linkTxns.ToArray();

					invoiceResult.Payments.Add(p);
				}

				return invoiceResult;
			}
		}

		public async Task<QuickBooksInvoice> Save(QuickBooksInvoice quickBooksInvoice)
		{
			// BuildEntityToAgentInvoice dereferences quickBooksInvoice.Entity, its CustomerRef and
			// Line, and Payments without checks, so all of these must be non-null before saving.
			var agentInvoice = BuildEntityToAgentInvoice(quickBooksInvoice);

			using (var response = await httpClient.PostAsJsonAsync("INV", agentInvoice))
			{
				response.EnsureSuccessResponse();

				var result = await response.Content.ReadAsAsync<QuickBooksInvoiceAgent>();

				// If the body deserializes to null, the method returns null and the caller's
				// object is left unchanged.
				if (result == null)
					return null;

				quickBooksInvoice.Id = result.Id;

				// Only the slot matching the returned type is overwritten; the other slot and
				// Payments keep what the caller passed in.
				if (result.InvoiceType == InvoiceType.Estimate)
				{
					quickBooksInvoice.Estimate = (Estimate)BuildAgentToEntityInvoice(result, new Estimate());
				}
				else if (result.InvoiceType == InvoiceType.Invoice)
				{
					quickBooksInvoice.Invoice = (Intuit.Ipp.Data.Invoice)BuildAgentToEntityInvoice(result, new Intuit.Ipp.Data.Invoice());
				}

				// The timestamp comes from the agent's response, not from the entity that was
				// sent.
				quickBooksInvoice.Timestamp = result.ModifiedOn;

				return quickBooksInvoice;
			}
		}

		public async Task<QuickBooksInvoice> Update(QuickBooksInvoice quickBooksInvoice)
		{
			var agentInvoice = BuildEntityToAgentInvoice(quickBooksInvoice);

			// Same flow as Save, except the request is a PUT to the same INV route.
			using (var response = await httpClient.PutAsJsonAsync("INV", agentInvoice))
			{
				response.EnsureSuccessResponse();

				var result = await response.Content.ReadAsAsync<QuickBooksInvoiceAgent>();

				if (result == null)
					return null;

				quickBooksInvoice.Id = result.Id;

				if (result.InvoiceType == InvoiceType.Estimate)
				{
					quickBooksInvoice.Estimate = (Estimate)BuildAgentToEntityInvoice(result, new Estimate());
				}
				else if (result.InvoiceType == InvoiceType.Invoice)
				{
					quickBooksInvoice.Invoice = (Intuit.Ipp.Data.Invoice)BuildAgentToEntityInvoice(result, new Intuit.Ipp.Data.Invoice());
				}

				quickBooksInvoice.Timestamp = result.ModifiedOn;

				return quickBooksInvoice;
			}
		}

		public Task Delete(string id)
		{
			throw new System.NotSupportedException();
		}

		public IList<Item> LoadAllInvoiceItem()
		{
			return new List<Item>();
		}

		public IList<TaxCode> LoadAllTaxCode()
		{
			// Synchronous path that blocks on both the request and the body read.
			using (var response = this.httpClient.GetAsync("TaxCode").GetAwaiter().GetResult())
			{
				response.EnsureSuccessResponse();

				// Inactive codes are dropped; each remaining code becomes a TaxCode with only Name
				// and Id set.
				var result = response.Content.ReadAsAsync<JToken>().GetAwaiter().GetResult().ToObject<List<QuickBooksSaleTaxCodeAgent>>().Where(m => m.IsActive).ToList();

				var returnResult = new List<TaxCode>();

				foreach (var item in result)
				{
					var taxCode = new TaxCode();

					taxCode.Name = item.SaleTaxCode;

					taxCode.Id = item.Id;
					returnResult.Add(taxCode);
				}

				return returnResult;
			}
		}

		public IList<Term> LoadAllInvoiceTerm()
		{
			return new List<Term>();
		}

		public Task<Term> GetTerm(string id)
		{
			return null;
		}

		/// <summary>
		/// Fills a caller-supplied Estimate or Invoice in place and returns that same instance, so
		/// callers cast it back to the concrete type they passed. Both addresses are always
		/// created, even when every agent address field is null.
		/// </summary>
		private Intuit.Ipp.Data.SalesTransaction BuildAgentToEntityInvoice(QuickBooksInvoiceAgent result, Intuit.Ipp.Data.SalesTransaction esimateInvoice)
		{
			esimateInvoice.Id = result.Id;

			esimateInvoice.MetaData = new ModificationMetaData();
			esimateInvoice.MetaData.CreateTime = result.CreatedOn;
			esimateInvoice.MetaData.LastUpdatedTime = result.ModifiedOn;

			esimateInvoice.CustomerRef = new ReferenceType();
			esimateInvoice.CustomerRef.Value = result.ContactId;
			esimateInvoice.CustomerRef.name = result.Name;

			esimateInvoice.TxnDate = result.Date;

			esimateInvoice.DueDate = result.DueDate;
			esimateInvoice.PrivateNote = result.Memo;

			esimateInvoice.BillAddr = new PhysicalAddress();
			esimateInvoice.BillAddr.Line1 = result.BillAddrLine1;
			esimateInvoice.BillAddr.Line2 = result.BillAddrLine2;
			esimateInvoice.BillAddr.Line3 = result.BillAddrLine3;
			esimateInvoice.BillAddr.Line4 = result.BillAddrLine4;
			esimateInvoice.BillAddr.Line5 = result.BillAddrLine5;
			esimateInvoice.BillAddr.City = result.BillAddrCity;
			esimateInvoice.BillAddr.Country = result.BillAddrCountry;
			esimateInvoice.BillAddr.CountrySubDivisionCode = result.BillAddrCountrySubDivisionCode;
			esimateInvoice.BillAddr.PostalCode = result.BillAddrPostalCode;
			esimateInvoice.BillAddr.Note = result.BillAddrNote;

			esimateInvoice.ShipAddr = new PhysicalAddress();
			esimateInvoice.ShipAddr.Line1 = result.ShipAddrLine1;
			esimateInvoice.ShipAddr.Line2 = result.ShipAddrLine2;
			esimateInvoice.ShipAddr.Line3 = result.ShipAddrLine3;
			esimateInvoice.ShipAddr.Line4 = result.ShipAddrLine4;
			esimateInvoice.ShipAddr.Line5 = result.ShipAddrLine5;
			esimateInvoice.ShipAddr.City = result.ShipAddrCity;
			esimateInvoice.ShipAddr.Country = result.ShipAddrCountry;
			esimateInvoice.ShipAddr.CountrySubDivisionCode = result.ShipAddrCountrySubDivisionCode;
			esimateInvoice.ShipAddr.PostalCode = result.ShipAddrPostalCode;
			esimateInvoice.ShipAddr.Note = result.ShipAddrNote;

			esimateInvoice.DocNumber = result.InvoiceNumber;

			var lines = new List<Intuit.Ipp.Data.Line>();

			foreach (var item in result.Line)
			{
				// A discount keeps its price in the line Amount with a non-percent
				// DiscountLineDetail; the agent's Name travels in ClassRef, where the reverse
				// mapping reads it back.
				if (item.LineType == LineType.Discount)
				{
					Intuit.Ipp.Data.Line line = new Intuit.Ipp.Data.Line()
					{
						Id = item.Id,
						DetailType = LineDetailTypeEnum.DiscountLineDetail,
						Description = item.Description,
						Amount = item.Price,

					};

					Intuit.Ipp.Data.DiscountLineDetail detail = new Intuit.Ipp.Data.DiscountLineDetail
					{
						PercentBased = false,
						TaxCodeRef = new ReferenceType { name = item.TaxCodeName },
						ClassRef = new ReferenceType { name = item.Name }
					};

					line.AnyIntuitObject = detail;

					lines.Add(line);
				}
				else
				{
					Intuit.Ipp.Data.Line line = new Intuit.Ipp.Data.Line()
					{
						Id = item.Id,
						DetailType = LineDetailTypeEnum.SalesItemLineDetail,
						Description = item.Description
					};

					// An item line's price goes into the detail's AnyIntuitObject, which
					// BuildEntityToAgentInvoice parses back to a decimal; the line Amount stays
					// unset.
					var detail = new Intuit.Ipp.Data.SalesItemLineDetail
					{
						Qty = item.Quantity,
						AnyIntuitObject = item.Price,
						ItemRef = new ReferenceType { name = item.Name },
						TaxCodeRef = new ReferenceType { name = item.TaxCodeName }
					};

					line.AnyIntuitObject = detail;

					lines.Add(line);
				}
			}

			esimateInvoice.Line = lines.ToArray();

			// TermDueDay travels in its string form as the reference Value; the reverse mapping
			// reads back only the term name.
			esimateInvoice.SalesTermRef = new ReferenceType { Value = result.TermDueDay.ToString(), name = result.TermName };

			esimateInvoice.TotalAmt = result.Total;

			// Tax is always marked as excluded from line amounts, whatever the agent data says.
			esimateInvoice.GlobalTaxCalculation = GlobalTaxCalculationEnum.TaxExcluded;

			return esimateInvoice;
		}

		/// <summary>
		/// Flattens the caller's entity into the agent record sent by Save and Update. MetaData,
		/// BillAddr, ShipAddr and SalesTermRef are checked for null; CustomerRef, Line and Payments
		/// are not.
		/// </summary>
		private QuickBooksInvoiceAgent BuildEntityToAgentInvoice(QuickBooksInvoice quickBooksInvoice)
		{
			var salesTransaction = quickBooksInvoice.Entity;

			var result = new QuickBooksInvoiceAgent();

			result.Id = salesTransaction.Id;
			result.InvoiceType = quickBooksInvoice.InvoiceType;

			if (salesTransaction.MetaData != null)
			{
				result.CreatedOn = salesTransaction.MetaData.CreateTime;
				result.ModifiedOn = salesTransaction.MetaData.LastUpdatedTime;
			}

			result.ContactId = salesTransaction.CustomerRef.Value;
			result.Name = salesTransaction.CustomerRef.name;

			result.Date = salesTransaction.TxnDate;

			result.DueDate = salesTransaction.DueDate;
			result.Memo = salesTransaction.PrivateNote;

			if (salesTransaction.BillAddr != null)
			{
				result.BillAddrLine1 = salesTransaction.BillAddr.Line1;
				result.BillAddrLine2 = salesTransaction.BillAddr.Line2;
				result.BillAddrLine3 = salesTransaction.BillAddr.Line3;
				result.BillAddrLine4 = salesTransaction.BillAddr.Line4;
				result.BillAddrLine5 = salesTransaction.BillAddr.Line5;
				result.BillAddrCity = salesTransaction.BillAddr.City;
				result.BillAddrCountry = salesTransaction.BillAddr.Country;
				result.BillAddrCountrySubDivisionCode = salesTransaction.BillAddr.CountrySubDivisionCode;
				result.BillAddrPostalCode = salesTransaction.BillAddr.PostalCode;
				result.BillAddrNote = salesTransaction.BillAddr.Note;
			}

			if (salesTransaction.ShipAddr != null)
			{
				result.ShipAddrLine1 = salesTransaction.ShipAddr.Line1;
				result.ShipAddrLine2 = salesTransaction.ShipAddr.Line2;
				result.ShipAddrLine3 = salesTransaction.ShipAddr.Line3;
				result.ShipAddrLine4 = salesTransaction.ShipAddr.Line4;
				result.ShipAddrLine5 = salesTransaction.ShipAddr.Line5;
				result.ShipAddrCity = salesTransaction.ShipAddr.City;
				result.ShipAddrCountry = salesTransaction.ShipAddr.Country;
				result.ShipAddrCountrySubDivisionCode = salesTransaction.ShipAddr.CountrySubDivisionCode;
				result.ShipAddrPostalCode = salesTransaction.ShipAddr.PostalCode;
				result.ShipAddrNote = salesTransaction.ShipAddr.Note;
			}

			result.InvoiceNumber = salesTransaction.DocNumber;

			result.Line = new List<QuickBooksLineAgent>();

			foreach (var item in salesTransaction.Line)
			{
				var line = new QuickBooksLineAgent()
				{
					Id = item.Id,
					Description = item.Description
				};

				// A line with any other DetailType is still added, carrying only Id and
				// Description and leaving LineType at its default.
				switch (item.DetailType)
				{
					case LineDetailTypeEnum.SalesItemLineDetail:
						line.Name = ((SalesItemLineDetail)item.AnyIntuitObject).ItemRef.name;
						line.Quantity = ((SalesItemLineDetail)item.AnyIntuitObject).Qty;
						line.TaxCodeName = ((SalesItemLineDetail)item.AnyIntuitObject).TaxCodeRef?.name;
						line.TaxCodeId = ((SalesItemLineDetail)item.AnyIntuitObject).TaxCodeRef?.Value;
						line.LineType = LineType.Item;

						var salesItemLineDetail = (SalesItemLineDetail)item.AnyIntuitObject;

						if (salesItemLineDetail.AnyIntuitObject == null)
						{
							line.Price = decimal.Zero;
						}
						else
						{
							// The price object is parsed through its string form, so a value whose
							// text is "12.50" becomes 12.50m, and unparsable text falls back to
							// zero.
							line.Price = decimal.TryParse(salesItemLineDetail.AnyIntuitObject.ToString(), out var price) ? price : decimal.Zero;
						}
						break;
					case LineDetailTypeEnum.DiscountLineDetail:
						line.Name = ((DiscountLineDetail)item.AnyIntuitObject).ClassRef?.name;
						line.LineType = LineType.Discount;
						line.Price = item.Amount;
						line.TaxCodeName = ((DiscountLineDetail)item.AnyIntuitObject).TaxCodeRef?.name;
						line.TaxCodeId = ((DiscountLineDetail)item.AnyIntuitObject).TaxCodeRef?.Value;
						break;
				}

				result.Line.Add(line);
			}

			if (salesTransaction.SalesTermRef != null)
			{
				result.TermName = salesTransaction.SalesTermRef.name;
			}

			result.Total = salesTransaction.TotalAmt;

			result.Payments = new List<QuickBooksPaymentAgent>();

			// Each payment must have the shape Get builds: Line[0] holds the amount and
			// Line[0].LinkedTxn[0] holds the invoice id. PaymentMethodRef and CustomerRef must
			// also be non-null.
			foreach (var item in quickBooksInvoice.Payments)
			{
				var p = new QuickBooksPaymentAgent();
				p.Id = item.Id;
				p.Amount = item.Line[0].Amount;
				p.Date = item.TxnDate;
				p.PaymentMethodName = item.PaymentMethodRef.name;
				p.CustomerId = item.CustomerRef.Value;
				p.InvoiceId = item.Line[0].LinkedTxn[0].TxnId;

				result.Payments.Add(p);
			}

			return result;
		}

		public void Dispose()
		{
			// The null-conditional call means that disposing before Initialize does nothing.
			this.httpClient?.Dispose();
		}
	}
}
