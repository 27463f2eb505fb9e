/*
 * JSON models for a checkout sale and the objects nested in it, deserialized with Newtonsoft.Json
 * under the snake_case and camelCase names in their attributes. RootObject is the sale: its
 * products, orders, totals and participants, plus, in KkmInfo, the check info a return refers to.
 * LoanPaymentDoc wraps one order together with its sale and client details. The classes only hold
 * data; WebkassaMapper reads the sale's Sum, Accepted, Orders, Products, Type, Uuid and KkmInfo to
 * build its document.
 */
namespace SyvoVel.Integrations.Models.CloudCheckout
{
    using System;
    using System.Collections.Generic;

    using SyvoVel.Integrations.Models.CloudCheckout;

    using Newtonsoft.Json;

    public class RootObject
    {
        [JsonProperty("products")]
        public List<ProductWrapper> Products { get; set; }

        [JsonProperty("qty")]
        public decimal Qty { get; set; }

        [JsonProperty("sub")]
        public decimal Sub { get; set; }

        /// <summary>
        /// Sale total; change is computed as Accepted minus this, floored at zero.
        /// </summary>
        [JsonProperty("sum")]
        public decimal Sum { get; set; }

        [JsonProperty("discount_sum")]
        public decimal DiscountSum { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("discount_percent")]
        public decimal? DiscountPercent { get; set; }

        [JsonProperty("taxes")]
        public List<Tax> Taxes { get; set; }

        [JsonProperty("tax_type")]
        public string TaxType { get; set; }

        [JsonProperty("tax_total")]
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// Sent as the external check number of the mapped document.
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// Amount accepted; anything above Sum is treated as change.
        /// </summary>
        [JsonProperty("accepted")]
        public decimal Accepted { get; set; }

        /// <summary>
        /// Each order becomes one payment; the first one with Cash set also carries the change.
        /// </summary>
        [JsonProperty("orders")]
        public List<Order> Orders { get; set; }

        /// <summary>
        /// Lower-cased and matched to "sales" or "return_sales"; any other value makes the mapping
        /// throw.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("vat_sum")]
        public decimal? VatSum { get; set; }

        [JsonProperty("from")]
        public Participant From { get; set; }

        [JsonProperty("to")]
        public Participant To { get; set; }

        [JsonProperty("status")]
        public bool Status { get; set; }

        /// <summary>
        /// Typed as object, so any JSON shape is accepted as it arrives.
        /// </summary>
        [JsonProperty("state")]
        public object State { get; set; }

        [JsonProperty("store")]
        public string Store { get; set; }

        /// <summary>
        /// Stored as the 64-bit integer received; nothing here converts it to a date.
        /// </summary>
        [JsonProperty("date")]
        public Int64 Date { get; set; }

        [JsonProperty("_shift")]
        public string Shift { get; set; }

        [JsonProperty("_register")]
        public string Register { get; set; }

        [JsonProperty("isCredit")]
        public bool IsCredit { get; set; }

        /// <summary>
        /// Read only for returns; its CheckInfo supplies the return basis details.
        /// </summary>
        [JsonProperty("kkminfo")]
        public KkmInfo KkmInfo { get; set; }

        [JsonProperty("casher_name")]
        public string CasherName { get; set; }

        [JsonProperty("casher_inn")]
        public string CasherInn { get; set; }

        [JsonProperty("shift_number")]
        public int ShiftNumber { get; set; }

        [JsonProperty("client_info")]
        public string ClientInfo { get; set; }
    }

    public class LoanPaymentDoc
    {
        /// <summary>
        /// The property name differs from its JSON key: the value arrives under client_info.
        /// </summary>
        [JsonProperty("client_info")]
        public string ClientEmailPhone { get; set; }

        [JsonProperty("order")]
        public Order Order { get; set; }

        /// <summary>
        /// The whole sale, in the same shape as a top-level sale document.
        /// </summary>
        [JsonProperty("sale")]
        public RootObject Sale { get; set; }
    }

    public class ProductWrapper
    {
        [JsonProperty("product")]
        public Product Product { get; set; }

        /// <summary>
        /// Line total including tax; the mapper derives tax from it, e.g. 1120 at 12 percent gives
        /// 120.
        /// </summary>
        [JsonProperty("sum")]
        public decimal Sum { get; set; }

        [JsonProperty("sub")]
        public decimal Sub { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("vat")]
        public decimal? Vat { get; set; }

        [JsonProperty("qty")]
        public decimal Qty { get; set; }

        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// Passed through as the mapped position's Mark.
        /// </summary>
        [JsonProperty("marking_code")]
        public string MarkingCode { get; set; }

        [JsonProperty("vat_sum")]
        public decimal? VatSum { get; set; }

        [JsonProperty("nsp")]
        public int Nsp { get; set; }

        [JsonProperty("discount_percent")]
        public decimal DiscountPercent { get; set; }

        /// <summary>
        /// Sent as the mapped position's discount amount.
        /// </summary>
        [JsonProperty("discount_sum")]
        public decimal DiscountSum { get; set; }

        [JsonProperty("ru_tax_system")]
        public string RuTaxSystem { get; set; }

        /// <summary>
        /// Typed taxes for the line; mapping uses only the first rate, and only when the product is
        /// not tax-free.
        /// </summary>
        [JsonProperty("taxes")]
        public List<Tax> Taxes { get; set; }

        [JsonProperty("tax_total")]
        public decimal TaxTotal { get; set; }

        [JsonProperty("weight")]
        public decimal Weight { get; set; }

        [JsonProperty("bonus_discount")]
        public decimal BonusDiscount { get; set; }
    }

    public class Product
    {
        [JsonProperty("is_weighed")]
        public bool IsWeighed { get; set; }

        [JsonProperty("excisable")]
        public bool Excisable { get; set; }

        [JsonProperty("free_price")]
        public bool FreePrice { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("sku")]
        public string Sku { get; set; }

        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        [JsonProperty("gtin")]
        public string GTIN { get; set; }

        [JsonProperty("ntin")]
        public string NTIN { get; set; }

        [JsonProperty("categories")]
        public List<string> Categories { get; set; }

        /// <summary>
        /// Only products whose type is exactly "inventory" are mapped to positions; the comparison
        /// is case-sensitive.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("pic")]
        public List<string> Pic { get; set; }

        [JsonProperty("unit")]
        public string Unit { get; set; }

        [JsonProperty("container")]
        public List<object> Container { get; set; }

        [JsonProperty("marking_type")]
        public object MarkingType { get; set; }

        [JsonProperty("kz_marking_type")]
        public string KzMarkingType { get; set; }

        [JsonProperty("ua_marking_type")]
        public string UaMarkingType { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Untyped list, unlike the line's typed Taxes; the mapper reads tax from the line, not
        /// from here.
        /// </summary>
        [JsonProperty("taxes")]
        public List<object> Taxes { get; set; }

        /// <summary>
        /// When set, the product gets no tax fields even if its line lists taxes.
        /// </summary>
        [JsonProperty("tax_free")]
        public bool TaxFree { get; set; }
    }

    public class Tax
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Percent value; the mapper truncates it to a whole number and divides by 100.
        /// </summary>
        [JsonProperty("rate")]
        public decimal Rate { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("total")]
        public decimal Total { get; set; }
    }

    public class Order
    {
        [JsonProperty("store")]
        public string Store { get; set; }

        [JsonProperty("status")]
        public bool Status { get; set; }

        /// <summary>
        /// Amount of this order; a cash order's payment is this plus any change.
        /// </summary>
        [JsonProperty("sum")]
        public decimal Sum { get; set; }

        [JsonProperty("date")]
        public Int64 Date { get; set; }

        [JsonProperty("contragent")]
        public Participant Contragent { get; set; }

        [JsonProperty("source")]
        public int Source { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("doc_id")]
        public string DocId { get; set; }

        /// <summary>
        /// Chooses the cash or card payment type, and decides whether this order can carry the
        /// change.
        /// </summary>
        [JsonProperty("cash")]
        public bool Cash { get; set; }

        [JsonProperty("terminal_name")]
        public string TerminalName { get; set; }
    }

    public class Participant
    {
        [JsonProperty("_id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class KkmInfo
    {
        [JsonProperty("check_info")]
        public CheckInfo CheckInfo { get; set; }
    }

    /// <summary>
    /// Details of an earlier check that a return refers to; five of its fields are copied into the
    /// return basis details.
    /// </summary>
    public class CheckInfo
    {
        [JsonProperty("relation_id")]
        public string RelationId { get; set; }

        [JsonProperty("checkNumber")]
        public string CheckNumber { get; set; }

        /// <summary>
        /// Kept as the string received and copied unchanged into the return details.
        /// </summary>
        [JsonProperty("dateTime")]
        public string DateTime { get; set; }

        [JsonProperty("registrationNumber")]
        public string RegistrationNumber { get; set; }

        /// <summary>
        /// Total of the referenced check, copied into the return details.
        /// </summary>
        [JsonProperty("total")]
        public decimal Total { get; set; }

        [JsonProperty("isOffline")]
        public bool IsOffline { get; set; }

        [JsonProperty("sourceFMNumber")]
        public string SourceFMNumber { get; set; }

        [JsonProperty("sourceFDNumber")]
        public string SourceFDNumber { get; set; }
    }
}
