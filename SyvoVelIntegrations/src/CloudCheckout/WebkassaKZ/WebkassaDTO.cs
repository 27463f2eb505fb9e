/*
 * Groups the JSON shapes sent to the cloud cashbox. WebkassaMapper builds a WebkassaDocument from
 * an order, and WebkassaKZ posts it to the "check" endpoint. The same document then supplies the
 * fields for the print-format request. The nested position, modifier, payment and return-basis
 * classes only hold values; integer codes pass through unchanged, and money uses decimal so sums
 * keep exact cents.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaDTO
    {
        /// <summary>
        /// Full body of a sale or return; WebkassaKZ.Sale and ReturnSale fill it through the
        /// mapper, passing false for a sale and true for a return.
        /// </summary>
        public class WebkassaDocument
        {
            /// <summary>
            /// Carries the AuthToken that WebkassaKZ passed to the mapper, so it stays null until
            /// SetNewToken has succeeded.
            /// </summary>
            [JsonProperty("token")]
            public string Token { get; set; }

            [JsonProperty("cashboxUniqueNumber")]
            public string CashboxUniqueNumber { get; set; }

            [JsonProperty("operationType")]
            public int OperationType { get; set; }

            /// <summary>
            /// Each position's Count, Price, Discount and Markup travel as decimals, so fractional
            /// quantities such as 0.5 kg keep their exact value.
            /// </summary>
            [JsonProperty("positions")]
            public List<WebkassaPosition> Positions { get; set; }

            [JsonProperty("ticketModifiers")]
            public List<WebkassaTicketModifier> TicketModifiers { get; set; }

            [JsonProperty("payments")]
            public List<WebkassaPayment> Payments { get; set; }

            /// <summary>
            /// Has the same shape as WebkassaKZ.CheckInfo, which records a registered check's
            /// number, time, registration number and total.
            /// </summary>
            [JsonProperty("returnBasisDetails")]
            public WebkassaReturnBasisDetails ReturnBasisDetails { get; set; }

            /// <summary>
            /// Nullable, so a document can carry no change amount at all instead of zero.
            /// </summary>
            [JsonProperty("change")]
            public decimal? Change { get; set; }

            [JsonProperty("roundType")]
            public int RoundType { get; set; }

            /// <summary>
            /// PrintCheck sends this number again, together with Token, CashboxUniqueNumber and
            /// PaperKind, to ask for the printable form of the check just registered.
            /// </summary>
            [JsonProperty("externalCheckNumber")]
            public string ExternalCheckNumber { get; set; }

            [JsonProperty("externalOrderNumber")]
            public string ExternalOrderNumber { get; set; }

            [JsonProperty("customerEmail")]
            public string CustomerEmail { get; set; }

            [JsonProperty("customerPhone")]
            public string CustomerPhone { get; set; }

            [JsonProperty("customerXin")]
            public string CustomerXin { get; set; }

            [JsonProperty("externalLinkId")]
            public string ExternalLinkId { get; set; }

            /// <summary>
            /// Forwarded unchanged into WebkassaPrintCheckRequest.
            /// </summary>
            [JsonProperty("paperKind")]
            public int PaperKind { get; set; }
        }

        /// <summary>
        /// One receipt line; tax is sent both as a percent (int) and as an amount (decimal).
        /// </summary>
        public class WebkassaPosition
        {
            [JsonProperty("count")]
            public decimal Count { get; set; }

            [JsonProperty("price")]
            public decimal Price { get; set; }

            [JsonProperty("taxPercent")]
            public int TaxPercent { get; set; }

            [JsonProperty("tax")]
            public decimal Tax { get; set; }

            [JsonProperty("taxType")]
            public int TaxType { get; set; }

            [JsonProperty("positionName")]
            public string PositionName { get; set; }

            [JsonProperty("positionCode")]
            public string PositionCode { get; set; }

            [JsonProperty("discount")]
            public decimal Discount { get; set; }

            [JsonProperty("markup")]
            public decimal Markup { get; set; }

            [JsonProperty("sectionCode")]
            public string SectionCode { get; set; }

            [JsonProperty("unitCode")]
            public int UnitCode { get; set; }

            [JsonProperty("mark")]
            public string Mark { get; set; }

            /// <summary>
            /// A list for items carrying several marks, next to the single Mark string.
            /// </summary>
            [JsonProperty("markList")]
            public List<string> MarkList { get; set; }

            [JsonProperty("gtin")]
            public string GTIN { get; set; }

            [JsonProperty("ntin")]
            public string NTIN { get; set; }

            [JsonProperty("productId")]
            public string ProductId { get; set; }

            [JsonProperty("warehouseType")]
            public int WarehouseType { get; set; }
        }

        /// <summary>
        /// Receipt-level adjustment whose Type code and tax fields mirror those of a position.
        /// </summary>
        public class WebkassaTicketModifier
        {
            [JsonProperty("sum")]
            public decimal Sum { get; set; }

            [JsonProperty("text")]
            public string Text { get; set; }

            [JsonProperty("type")]
            public int Type { get; set; }

            [JsonProperty("taxType")]
            public int TaxType { get; set; }

            [JsonProperty("taxPercent")]
            public int TaxPercent { get; set; }

            [JsonProperty("tax")]
            public decimal Tax { get; set; }
        }

        /// <summary>
        /// One payment; the PaymentType code is passed through unchanged.
        /// </summary>
        public class WebkassaPayment
        {
            [JsonProperty("sum")]
            public decimal Sum { get; set; }

            [JsonProperty("paymentType")]
            public int PaymentType { get; set; }
        }

        /// <summary>
        /// Identifies the earlier check a return refers to.
        /// </summary>
        public class WebkassaReturnBasisDetails
        {
            [JsonProperty("checkNumber")]
            public string CheckNumber { get; set; }

            /// <summary>
            /// Kept as the string the service returned, not parsed into a date, so it can be sent
            /// back in exactly the same form.
            /// </summary>
            [JsonProperty("dateTime")]
            public string DateTime { get; set; }

            [JsonProperty("registrationNumber")]
            public string RegistrationNumber { get; set; }

            [JsonProperty("total")]
            public decimal Total { get; set; }

            /// <summary>
            /// Records whether the original check was registered while the cashbox was offline.
            /// </summary>
            [JsonProperty("isOffline")]
            public bool IsOffline { get; set; }
        }
    }
}
