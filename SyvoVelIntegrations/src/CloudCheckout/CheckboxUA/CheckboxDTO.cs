/*
 * Defines the JSON shapes sent to and read from the Checkbox gateway, all nested inside
 * CheckboxDTO. A sale or return goes out as a CheckboxDocumentRequest holding the credential
 * block, a return flag and one CheckboxDoc. The doc holds parties, product lines (each with
 * PricesDTO and a ProductDTO, which holds a GroupDTO) and OrderDTO payments. A loan payment goes
 * out as a CheckboxLoanPaymentRequest with the credentials, a relation id and a single OrderDTO.
 * CheckboxMapper fills the request types, and CheckboxUA fills CheckboxCheckInfo from responses.
 * Wire keys come from the JsonProperty attributes, so renaming a C# property leaves the JSON
 * unchanged.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public class CheckboxDTO
    {

        
        /// <summary>
        /// Body for the doc-prepayment-add call; CheckboxMapper sets all three members.
        /// </summary>
        public class CheckboxLoanPaymentRequest
        {
            [JsonProperty("checkbox")]
            public CheckboxInfo Checkbox { get; set; }

            /// <summary>
            /// Sent as relation_id even though the property is named LoanPaymentId; CheckboxUA
            /// passes in the relation id stored on the parent sale's check info.
            /// </summary>
            [JsonProperty("relation_id")]
            public string LoanPaymentId { get; set; }

            [JsonProperty("order")]
            public OrderDTO Order { get; set; }
        }

        public class CheckboxDocumentRequest
        {
            [JsonProperty("checkbox")]
            public CheckboxInfo Checkbox { get; set; }

            /// <summary>
            /// True only when built by ReturnSale; Sale passes false.
            /// </summary>
            [JsonProperty("is_return")]
            public bool IsReturn { get; set; }

            [JsonProperty("doc")]
            public CheckboxDoc Doc { get; set; }
        }

        /// <summary>
        /// Most scalars are copied from the source RootObject. The mapper derives or fixes
        /// DiscountPercent, Comment, Number, Currency, Cash, Change, SubType and Price.
        /// </summary>
        public class CheckboxDoc
        {
            [JsonProperty("from")]
            public ParticipantDTO From { get; set; }

            [JsonProperty("to")]
            public ParticipantDTO To { get; set; }

            [JsonProperty("_register")]
            public string Register { get; set; }

            [JsonProperty("_shift")]
            public string Shift { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("store")]
            public string Store { get; set; }

            /// <summary>
            /// Holds only source lines whose product type is "inventory", so it can list fewer
            /// lines than the source, while Qty and Sum are copied as document totals.
            /// </summary>
            [JsonProperty("products")]
            public List<CheckboxProductDTO> Products { get; set; }

            [JsonProperty("status")]
            public bool Status { get; set; }

            [JsonProperty("sub")]
            public decimal Sub { get; set; }

            [JsonProperty("discount_sum")]
            public decimal DiscountSum { get; set; }

            /// <summary>
            /// Zero when the source percent is null.
            /// </summary>
            [JsonProperty("discount_percent")]
            public decimal DiscountPercent { get; set; }

            [JsonProperty("sum")]
            public decimal Sum { get; set; }

            [JsonProperty("qty")]
            public decimal Qty { get; set; }

            [JsonProperty("date")]
            public long Date { get; set; }

            /// <summary>
            /// Comment and Number both carry the first order's DocId, or an empty string when there
            /// are no orders.
            /// </summary>
            [JsonProperty("comment")]
            public string Comment { get; set; }

            [JsonProperty("currency")]
            public string Currency { get; set; }

            [JsonProperty("cash")]
            public decimal Cash { get; set; }

            /// <summary>
            /// Accepted minus Sum, floored at zero: 500 accepted on a 437.50 sum gives 62.50, while
            /// 400 accepted gives 0.
            /// </summary>
            [JsonProperty("change")]
            public decimal Change { get; set; }

            [JsonProperty("number")]
            public string Number { get; set; }

            [JsonProperty("uuid")]
            public string Uuid { get; set; }

            /// <summary>
            /// SubType and the string-typed Price below are always sent as empty strings by the
            /// mapper.
            /// </summary>
            [JsonProperty("sub_type")]
            public string SubType { get; set; }

            [JsonProperty("price")]
            public string Price { get; set; }

            /// <summary>
            /// Nullable, so a missing source VAT total is sent as JSON null rather than 0 under
            /// Newtonsoft's default null handling.
            /// </summary>
            [JsonProperty("vat_sum")]
            public decimal? VatSum { get; set; }

            /// <summary>
            /// For a cash order, Sum here is the sale's Accepted amount; CheckboxUA.Sale totals
            /// these amounts to choose its endpoint.
            /// </summary>
            [JsonProperty("orders")]
            public List<OrderDTO> Orders { get; set; }

            [JsonProperty("shift_number")]
            public int ShiftNumber { get; set; }

            [JsonProperty("casher_name")]
            public string CasherName { get; set; }

            [JsonProperty("client_info")]
            public string ClientInfo { get; set; }


        }

        /// <summary>
        /// Shape shared by the document's from and to parties and by each order's contragent.
        /// </summary>
        public class ParticipantDTO
        {
            [JsonProperty("_id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }
        }

        public class CheckboxProductDTO
        {
            [JsonProperty("_id")]
            public string Id { get; set; }

            [JsonProperty("qty")]
            public decimal Qty { get; set; }

            [JsonProperty("price")]
            public decimal Price { get; set; }

            [JsonProperty("sub")]
            public decimal Sub { get; set; }

            /// <summary>
            /// Line discount plus bonus discount, so 10 and 5 are sent as 15.
            /// </summary>
            [JsonProperty("discount_sum")]
            public decimal DiscountSum { get; set; }

            [JsonProperty("discount_percent")]
            public decimal DiscountPercent { get; set; }

            [JsonProperty("sum")]
            public decimal Sum { get; set; }

            [JsonProperty("vat")]
            public decimal? Vat { get; set; }

            [JsonProperty("vat_sum")]
            public decimal? VatSum { get; set; }

            [JsonProperty("prices")]
            public PricesDTO Prices { get; set; }

            [JsonProperty("product")]
            public ProductDTO Product { get; set; }
        }

        /// <summary>
        /// Cost and Purchase are always 0 as mapped; Price repeats the line price.
        /// </summary>
        public class PricesDTO
        {
            [JsonProperty("cost")]
            public decimal Cost { get; set; }

            [JsonProperty("purchase")]
            public decimal Purchase { get; set; }

            [JsonProperty("price")]
            public decimal Price { get; set; }
        }

        public class ProductDTO
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("sku")]
            public string Sku { get; set; }

            /// <summary>
            /// Only the first comma-separated barcode, trimmed; an empty string when the source has
            /// none.
            /// </summary>
            [JsonProperty("barcode")]
            public string Barcode { get; set; }

            [JsonProperty("code")]
            public string Code { get; set; }

            /// <summary>
            /// Each tax rate truncated to int, in source order; an empty list, not null, when the
            /// line has no taxes.
            /// </summary>
            [JsonProperty("ua_checkbox_taxcode")]
            public List<int> UaCheckboxTaxCode { get; set; }

            [JsonProperty("unit")]
            public string Unit { get; set; }

            /// <summary>
            /// Always an empty group. Categories, Container and the group's Property are empty
            /// lists, so they serialize as [] rather than null.
            /// </summary>
            [JsonProperty("group")]
            public GroupDTO Group { get; set; }

            [JsonProperty("categories")]
            public List<object> Categories { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("container")]
            public List<object> Container { get; set; }
        }

        public class GroupDTO
        {
            [JsonProperty("_id")]
            public string Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("property")]
            public List<object> Property { get; set; }
        }

        /// <summary>
        /// Payment entry used both in a document's orders list and as the only order of a
        /// loan-payment request.
        /// </summary>
        public class OrderDTO
        {
            [JsonProperty("contragent")]
            public ParticipantDTO Contragent { get; set; }

            [JsonProperty("store")]
            public string Store { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("source")]
            public int Source { get; set; }

            [JsonProperty("cash")]
            public bool Cash { get; set; }

            [JsonProperty("date")]
            public long Date { get; set; }

            [JsonProperty("status")]
            public bool Status { get; set; }

            [JsonProperty("number")]
            public string Number { get; set; }

            /// <summary>
            /// Built as "Sale " followed by the order's DocId.
            /// </summary>
            [JsonProperty("base")]
            public string Base { get; set; }

            [JsonProperty("comment")]
            public string Comment { get; set; }

            [JsonProperty("sum")]
            public decimal Sum { get; set; }

            /// <summary>
            /// Register and Shift come from the root document passed to MapOrder, not from the
            /// order.
            /// </summary>
            [JsonProperty("_register")]
            public string Register { get; set; }

            [JsonProperty("_shift")]
            public string Shift { get; set; }

        }

        /// <summary>
        /// CheckboxUA fills RelationId from a response's LoanPaymentId and exposes the object
        /// through GetCheckInfo.
        /// </summary>
        public class CheckboxCheckInfo
        {
            [JsonProperty("relation_id")]
            public string RelationId { get; set; }
        }
    }
}
