/*
 * Defines the JSON shapes, through Newtonsoft property names, for a cash-register service. One is
 * a cash payment request built from a CloudCheckoutOrder. The others are nested classes describing
 * a fiscal document with goods, discounts, payments and delivery contacts. Only
 * KasaManagerCheckboxCashRequest holds logic, scaling the order sum in its constructor; every
 * other type is a plain property bag filled by callers and serialized as is. No property sets
 * NullValueHandling, so unset reference and nullable fields are written as JSON null rather than
 * left out.
 */
using SyvoVel.Integrations.Models.CloudCheckout;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager
{
    /// <summary>
    /// Request body for a cash movement; Print starts as true, so a freshly built request is
    /// serialized with print set unless the caller clears it.
    /// </summary>
    public class KasaManagerCheckboxCashRequest
    {
        /// <summary>
        /// Multiplies the order sum by 100, so a Sum of 12.50 becomes a payment Value of 1250; the
        /// order must not be null, and the other Payment fields keep their defaults.
        /// </summary>
        public KasaManagerCheckboxCashRequest(CloudCheckoutOrder checkboxOrder)
        {
            Payment = new Payment() { Value = checkboxOrder.Sum * 100 };
        }

        [JsonProperty("payment")]
        public Payment Payment { get; set; }
        [JsonProperty("print")]
        public bool Print { get; set; } = true;
    }
    /// <summary>
    /// Defaults make every new Payment a CASH payment with a fixed cash label, so the constructor
    /// above only has to set Value.
    /// </summary>
    public class Payment
    {        
        [JsonProperty("value")]
        public decimal Value { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = "CASH";
        [JsonProperty("label")]
        public string Label { get; set; } = "Готівка";
    }
    /// <summary>
    /// Serves only as a container: the nested types are referenced as KasaManagerCheckboxDTO
    /// members and share no state.
    /// </summary>
    public class KasaManagerCheckboxDTO
    {
        /// <summary>
        /// Top-level document body; the caller fills the goods, discounts and payments lists, and
        /// the bool flags default to false and are always written because they cannot be null.
        /// </summary>
        public class KasaManagerCheckboxDocumentRequest
        {
            [JsonProperty("custom_id")]
            public string CustomId { get; set; }
            [JsonProperty("departament")]
            public string Departament { get; set; }
            [JsonProperty("cashier_name")]
            public string CashierName { get; set; }
            [JsonProperty("header")]
            public string Header { get; set; }
            [JsonProperty("footer")]
            public string Footer { get; set; }
            [JsonProperty("barcode")]
            public string Barcode { get; set; }
            [JsonProperty("discounts")]
            public List<Discount> Discounts { get; set; }
            [JsonProperty("goods")]
            public List<Good> Goods { get; set; }
            [JsonProperty("payments")]
            public List<KasaManagerCheckboxDocPayment> Payments { get; set; }
            [JsonProperty("delivery")]
            public Delivery Delivery { get; set; }
            [JsonProperty("print")]
            public bool Print { get; set; }
            [JsonProperty("technical_return")]
            public bool TechnicalReturn { get; set; }
            [JsonProperty("round")]
            public bool Round { get; set; }
            [JsonProperty("abs_vizualization_values")]
            public bool AbsVizualizationValues { get; set; }
        }

        /// <summary>
        /// Used both for document-wide discounts and inside each Good's Discounts list; Type and
        /// Mode are free strings passed through unchanged.
        /// </summary>
        public class Discount
        {
            [JsonProperty("type")]
            public string Type { get; set; }
            [JsonProperty("mode")]
            public string Mode { get; set; }
            [JsonProperty("value")]
            public decimal Value { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("tax_codes")]
            public List<int> TaxCodes { get; set; }
        }

        /// <summary>
        /// Line item; Quantity is a decimal so fractional amounts can be sent, and IsReturn and
        /// IsWinningsPayout stay false unless set.
        /// </summary>
        public class Good
        {
            [JsonProperty("code")]
            public string Code { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("price")]
            public decimal Price { get; set; }
            [JsonProperty("quantity")]
            public decimal Quantity { get; set; }
            [JsonProperty("taxes")]
            public List<int> Taxes { get; set; }
            [JsonProperty("discounts")]
            public List<Discount> Discounts { get; set; }
            [JsonProperty("uktzed")]
            public string Uktzed { get; set; }
            [JsonProperty("excise_barcodes")]
            public List<string> ExciseBarcodes { get; set; }
            [JsonProperty("barcode")]
            public string Barcode { get; set; }
            [JsonProperty("is_return")]
            public bool IsReturn { get; set; }
            [JsonProperty("is_winnings_payout")]
            public bool IsWinningsPayout { get; set; }
        }

        /// <summary>
        /// Commission and SignatureRequired are nullable, so unset values serialize as null instead
        /// of 0 or false; the card details are plain strings.
        /// </summary>
        public class KasaManagerCheckboxDocPayment
        {
            [JsonProperty("type")]
            public string Type { get; set; }
            [JsonProperty("value")]
            public decimal Value { get; set; }
            [JsonProperty("label")]
            public string Label { get; set; }
            [JsonProperty("commission")]
            public decimal? Commission { get; set; }
            [JsonProperty("card_mask")]
            public string CardMask { get; set; }
            [JsonProperty("bank_name")]
            public string BankName { get; set; }
            [JsonProperty("auth_code")]
            public string AuthCode { get; set; }
            [JsonProperty("rrn")]
            public string Rrn { get; set; }
            [JsonProperty("payment_system")]
            public string PaymentSystem { get; set; }
            [JsonProperty("owner_name")]
            public string OwnerName { get; set; }
            [JsonProperty("terminal")]
            public string Terminal { get; set; }
            [JsonProperty("acquirer_and_seller")]
            public string AcquirerAndSeller { get; set; }
            [JsonProperty("receipt_no")]
            public string ReceiptNo { get; set; }
            [JsonProperty("signature_required")]
            public bool? SignatureRequired { get; set; }
        }

        public class Delivery
        {
            [JsonProperty("email")]
            public string Email { get; set; }
            [JsonProperty("phone")]
            public string Phone { get; set; }
        }
        /// <summary>
        /// Holds only the relation_id value and carries no request data.
        /// </summary>
        public class CheckboxCheckInfo
        {
            [JsonProperty("relation_id")]
            public string RelationId { get; set; }
        }
    }
}
