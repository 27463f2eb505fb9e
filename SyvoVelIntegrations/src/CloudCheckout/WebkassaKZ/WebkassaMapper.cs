/*
 * Turns a checkout sale (RootObject) into a WebkassaDocument and maps string and size options to
 * the integer codes held in Res.WebkassaConsts. MapToWebkassaDocument drives the rest. It calls
 * the operation-type and paper-size mappers, which throw on values they do not know, and maps each
 * inventory product and each order. It adds return basis details only for returns.
 * MapToWebkassaReturnBasisDetails builds the same return details from a response object instead of
 * from the sale.
 */
using SyvoVel.Const;
using SyvoVel.Integrations.Models.CloudCheckout;
using System;
using System.Linq;
using static SyvoVel.Integrations.CloudCheckout.WebkassaKZ.WebkassaDTO;

namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public class WebkassaMapper
    {
        public static WebkassaDocument MapToWebkassaDocument(RootObject source, string token, string cashboxUniqueNumber, bool isReturn, int receiptSize)
        {
            // Change is what was accepted beyond the sum, never negative: accepted 5000 on a sum
            // of 4200 gives 800, while accepted 4000 gives 0.
            var change = (source.Accepted - source.Sum) > 0 ? (source.Accepted - source.Sum) : 0;
            // FindIndex gives -1 when no order is cash, and then no payment receives the change.
            var firstCashOrder = source.Orders.FindIndex(o => o.Cash);

            return new WebkassaDocument
            {
                Token = token,
                CashboxUniqueNumber = cashboxUniqueNumber,
                OperationType = MapDocumentOperationType(source.Type),
                Positions = source.Products.Where(p => p.Product.Type == "inventory").Select(MapPosition).ToList(),
                TicketModifiers = null,
                Payments = source.Orders.Select((o, i) => MapPayment(o, i == firstCashOrder ? change : 0)).ToList(),
                ReturnBasisDetails = isReturn && source.KkmInfo != null ? MapReturnBasisDetails(source.KkmInfo.CheckInfo) : null,
                Change = change,
                RoundType = 0,
                ExternalCheckNumber = source.Uuid,
                PaperKind = MapPaperKind(receiptSize)
            };
        }

        private static WebkassaPosition MapPosition(ProductWrapper wrapper)
        {
            var position = new WebkassaPosition
            {
                Count = wrapper.Qty,
                Price = wrapper.Price,
                PositionName = wrapper.Product.Name,
                Discount = wrapper.DiscountSum,
                Mark = wrapper.MarkingCode,
                GTIN = wrapper.Product.GTIN,
                NTIN = wrapper.Product.NTIN
            };

            // Tax fields are filled only when the line lists taxes and the product is not
            // tax-free.
            if (wrapper.Taxes?.Any() == true && !wrapper.Product.TaxFree)
            {
                // Only the first tax counts, and its rate is truncated to a whole percent, e.g.
                // 12.5 becomes 12.
                var percentageRate = wrapper.Taxes?.Select(t => (int)t.Rate).FirstOrDefault() ?? 0;
                var taxableRate = percentageRate / 100m;

                position.TaxPercent = percentageRate;
                // The line sum includes tax, so tax is the sum minus its net part, rounded to 2
                // places away from zero. Example: a sum of 1120 at 12 percent gives 1120 - 1000 =
                // 120. Abs keeps the result positive when the sum is negative.
                position.Tax = Math.Abs(Math.Round(wrapper.Sum - (wrapper.Sum / (decimal.One + taxableRate)),
                        2, MidpointRounding.AwayFromZero)); // Sum/(1+0.20)
                position.TaxType = wrapper.Product.TaxFree ? 0 : 100; //100 - stands for VAT and SyvoVel doesn't support additional tax types
            }

            return position;
        }

        /// <summary>
        /// The cash tender grows by the change so payments cover the sum plus what is given back:
        /// cash 4200 with change 800 sends 5000. Only the first cash order carries the change.
        /// </summary>
        private static WebkassaPayment MapPayment(Order order, decimal change)
        {
            // Any order that is not cash is sent with the card payment type.
            return new WebkassaPayment
            {
                Sum = order.Cash ? order.Sum + change : order.Sum, //In case SyvoVel willl support change request is to extend tender as sum + change
                PaymentType = order.Cash ? Res.WebkassaConsts.CASH_PAYMENT_TYPE : Res.WebkassaConsts.CARD_PAYMENT_TYPE
            };
        }

        private static WebkassaReturnBasisDetails MapReturnBasisDetails(CheckInfo checkInfo)
        {
            return new WebkassaReturnBasisDetails
            {
                CheckNumber = checkInfo.CheckNumber,
                DateTime = checkInfo.DateTime,
                IsOffline = checkInfo.IsOffline,
                RegistrationNumber = checkInfo.RegistrationNumber,
                Total = checkInfo.Total
            };
        }

        /// <summary>
        /// Matching ignores case, so "Debit" and "DEBIT" both map; any other value throws, and a
        /// null value fails on ToLower.
        /// </summary>
        public static int MapCashOperationType(string operationType)
        {
            switch (operationType.ToLower())
            {
                case "debit":
                    return Res.WebkassaConsts.DEBIT_OPERATION_TYPE;

                case "credit":
                    return Res.WebkassaConsts.CREDIT_OPERATION_TYPE;

                default:
                    throw new Exception("Unknown cash operation type.");
            }
        }

        /// <summary>
        /// Gives the document operation code for "sales" or "return_sales" in any letter case;
        /// other values throw, which stops MapToWebkassaDocument.
        /// </summary>
        public static int MapDocumentOperationType(string operationType)
        {
            switch (operationType.ToLower())
            {
                case "sales":
                    return Res.WebkassaConsts.SALES_OPERATION_TYPE;

                case "return_sales":
                    return Res.WebkassaConsts.RETURN_SALES_OPERATION_TYPE;

                default:
                    throw new Exception("Unknown document operation type.");
            }
        }

        /// <summary>
        /// Only 57 and 80 are accepted; any other paper width throws.
        /// </summary>
        public static int MapPaperKind(int receiptSize)
        {
            switch (receiptSize)
            {
                case 57:
                    return Res.WebkassaConsts.LENGTH_57_MM_PAPER_KIND;

                case 80:
                    return Res.WebkassaConsts.LENGTH_80_MM_PAPER_KIND;

                default:
                    throw new Exception("Unknown paper length.");
            }
        }

        /// <summary>
        /// Builds return details from the response to an earlier operation; the registration number
        /// is read from the response's Cashbox, which must be set.
        /// </summary>
        public static WebkassaReturnBasisDetails MapToWebkassaReturnBasisDetails(WebkassaResponseData responseData)
        {
            return new WebkassaReturnBasisDetails
            {
                CheckNumber = responseData.CheckNumber,
                DateTime = responseData.DateTime,
                RegistrationNumber = responseData.Cashbox.RegistrationNumber,
                IsOffline = responseData.OfflineMode,
                Total = responseData.Total
            };
        }
    }
}
