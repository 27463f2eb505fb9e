/*
 * Declares the request and response bodies and the numeric code sets for a local fiscal web
 * service, serialized with Newtonsoft under camelCase names. NewCasKG sends NewCasShiftRequest,
 * NewCasCashRequest and NewCasDocument, which NewCasMapper builds. It reads every reply as
 * NewCasResponse and copies that reply's fmNumber and fdNumber into NewCasCheckInfo. The enums
 * carry explicit values, so a request holds their numbers, not their names, once they are cast to
 * int.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG
{
    public class NewCasDTO
    {
        /// <summary>
        /// NewCasKG reads Status back as the result of each call; zero matches StatusCode.Ok. In
        /// NewCasKG.CheckResponseStatus a non-empty ErrorMessage takes precedence over FdNumber, so
        /// check info is captured only from replies without an error message.
        /// </summary>
        public class NewCasResponse
        {
            [JsonProperty("status")]
            public int Status { get; set; }
            [JsonProperty("extCode")]
            public int ExtCode { get; set; }
            [JsonProperty("extCode2")]
            public int ExtCode2 { get; set; }
            [JsonProperty("errorMessage")]
            public string ErrorMessage { get; set; }
            [JsonProperty("fmNumber")]
            public string FmNumber { get; set; }
            [JsonProperty("fdNumber")]
            public string FdNumber { get; set; }
        }
        /// <summary>
        /// Codes the service returns in NewCasResponse.Status; NewCasKG does not compare against
        /// them and passes the raw int on.
        /// </summary>
        public enum StatusCode
        {
            Ok = 0,
            UnknownCommand = 1,
            JsonParseError = 2,
            JsonSerializeError = 3,
            BinarySerializeError = 4,
            InternalServiceError = 5,
            FiscalCoreError = 6,
            InvalidArgument = 7,
            LicenseExpired = 8,
            PrinterError = 9,
            PrinterBusy = 10,
            AuthError = 11,
        }
        public class ApiRequestBase
        {
            [JsonProperty("registrationNumber")]
            public string RegistrationNumber { get; set; }
            [JsonProperty("fmNumber")]
            public string FmNumber { get; set; }
            [JsonProperty("cacheId")]
            public string CacheId { get; set; }
        }

        public class NewCasDiscount
        {
            [JsonProperty("title")]
            public string Title { get; set; }
            [JsonProperty("amount")]
            public decimal? Amount { get; set; }
        }

        /// <summary>
        /// Filled by NewCasMapper.MapNewCasGood, one instance per product that passes the type
        /// filter.
        /// </summary>
        public class NewCasGood
        {
            /// <summary>
            /// Количество/вес
            /// </summary>
            [JsonProperty("count")]
            public decimal Count { get; set; }
            /// <summary>
            /// Цена за позицию или товар
            /// </summary>
            [JsonProperty("price")]
            public decimal Price { get; set; }
            [JsonProperty("itemName")]
            public string ItemName { get; set; }
            [JsonProperty("article")]
            public string Article { get; set; }
            [JsonProperty("calcType")]
            public int? CalcType { get; set; }
            /// <summary>
            /// The rates are nullable, but the mapper always fills both, using 0 when a product has
            /// no tax or no positive Nsp.
            /// </summary>
            [JsonProperty("vatRate")]
            public decimal? VatRate { get; set; }
            [JsonProperty("stRate")]
            public decimal? StRate { get; set; }
            [JsonProperty("mark")]
            public string Mark { get; set; }
            [JsonProperty("unit")]
            public string Unit { get; set; }
            /// <summary>
            /// Filled from the product wrapper's Sum rather than computed from Price and Count.
            /// </summary>
            [JsonProperty("total")]
            public decimal? Total { get; set; }
        }

        public class NewCasPayment
        {
            /// <summary>
            /// The mapper writes 0 for cash orders and 1 for any non-cash order, matching
            /// PaymentMethod.Cash and Cashless.
            /// </summary>
            [JsonProperty("payType")]
            public int PayType { get; set; }
            [JsonProperty("total")]
            public decimal Total { get; set; }
            [JsonProperty("title")]
            public string Title { get; set; }
            /// <summary>
            /// The mapper sets Paid to true only for cash orders.
            /// </summary>
            [JsonProperty("paid")]
            public bool? Paid { get; set; }
        }
        /// <summary>
        /// sourceFMNumber, sourceFDNumber and discounts are left out of the JSON when null, which
        /// is how a sale differs from a return in the request; goods and payItems are always
        /// written.
        /// </summary>
        public class NewCasDocument
        {
            /// <summary>
            /// Holds a RecType value cast to int.
            /// </summary>
            [JsonProperty("recType")]
            public int RecType { get; set; }
            [JsonProperty("sourceFMNumber", NullValueHandling = NullValueHandling.Ignore)]
            public string SourceFMNumber { get; set; }
            [JsonProperty("sourceFDNumber", NullValueHandling = NullValueHandling.Ignore)]
            public string SourceFDNumber { get; set; }
            [JsonProperty("goods")]
            public List<NewCasGood> Goods { get; set; }
            [JsonProperty("discounts", NullValueHandling = NullValueHandling.Ignore)]
            public List<NewCasDiscount> Discounts { get; set; }
            [JsonProperty("payItems")]
            public List<NewCasPayment> PayItems { get; set; }
        }

        public class NewCasShiftRequest
        {
            [JsonProperty("cashierName")]
            public string CashierName { get; set; }
        }

        public class NewCasCashRequest
        {
            [JsonProperty("amount")]
            public decimal Amount { get; set; }
        }
        /// <summary>
        /// Filled from a successful NewCasResponse and exposed through NewCasKG.GetCheckInfo; its
        /// property names match those the mapper reads from the return source when it builds a
        /// return document.
        /// </summary>
        public class NewCasCheckInfo
        {
            [JsonProperty("sourceFMNumber")]
            public string SourceFMNumber { get; set; }
            [JsonProperty("sourceFDNumber")]
            public string SourceFDNumber { get; set; }
        }

        /// <summary>
        /// NewCasMapper.MapRecType produces only Income and ReturnIncome and throws for any other
        /// document type.
        /// </summary>
        public enum RecType
        {
            Income = 1,
            ReturnIncome = 2,
            Expense = 3,
            ReturnExpense = 4
        }

        public enum SettlementType
        {
            FullPayment = 0,
            Prepayment = 1,
            PartialPayment = 2,
            Credit = 3,
            Postpayment = 4
        }

        public enum TaxSystem
        {
            General = 0,
            MandatoryPatent = 1,
            Patent = 2,
            SimplifiedSingleTax = 3,
            TaxContract = 4,
            FreeEconomicZone = 5,
            HighTechPark = 6,
            SimplifiedRetailTax = 7,
            MiningTax = 8,
            EcommerceTax = 9
        }

        /// <summary>
        /// NewCasMapper.MapCalcType yields only Good or Service.
        /// </summary>
        public enum CalcType
        {
            Good = 0,
            Service = 1,
            BankCalculation = 2,
            CellularService = 3,
            CashPayout = 4,
            AdvancePayment = 5,
            CurrencyExchange = 6,
            TaxFreeSupply = 7,
            CreditPayment = 8,
            StateDuty = 9,
        }
        /// <summary>
        /// PayType is written as the int of Cash or Cashless.
        /// </summary>
        public enum PaymentMethod
        {
            Cash = 0,
            Cashless = 1,
            Prepayment = 2,
            Postpayment = 3,
            MobilePayment = 4
        }
    }
}
