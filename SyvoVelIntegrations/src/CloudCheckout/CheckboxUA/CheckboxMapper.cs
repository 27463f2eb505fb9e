/*
 * Converts the program's cloud-checkout models into the Checkbox wire DTOs.
 * MapToCheckboxDocumentRequest turns a sale or return RootObject into one document. It sends
 * parties through MapParticipant, lines through MapProduct and payments through MapOrder.
 * MapToCheckboxLoanPaymentRequest reuses MapOrder against the parent sale and then overrides the
 * order's Sum. Each result embeds a new CheckboxInfo built from the token and licence key the
 * caller passes, so the mapper keeps no state.
 */
using SyvoVel.Integrations.Models.CloudCheckout;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVel.Integrations.CloudCheckout.CheckboxUA
{
    public static class CheckboxMapper
    {

        /// <summary>
        /// isReturn only sets the flag; sales and returns share the same mapping, so amounts keep
        /// whatever sign they have in the source.
        /// </summary>
        public static CheckboxDTO.CheckboxDocumentRequest MapToCheckboxDocumentRequest(RootObject source, string token, string licenseKey, bool isReturn)
        {
            // An empty Orders list yields an empty Comment and Number instead of failing on index
            // 0.
            string orderNumber = source.Orders.Count > 0 ? source.Orders[0].DocId : string.Empty;

            // Lines are filtered to type "inventory" before mapping. Cash takes the Accepted
            // amount. Change is Accepted minus Sum floored at 0, so Accepted 200 on Sum 180 gives
            // 20. Currency is a fixed sign.
            return new CheckboxDTO.CheckboxDocumentRequest
            {
                Checkbox = new CheckboxInfo(token, licenseKey),
                IsReturn = isReturn,
                Doc = new CheckboxDTO.CheckboxDoc
                {
                    From = MapParticipant(source.From),
                    To = MapParticipant(source.To),
                    Register = source.Register,
                    Shift = source.Shift,
                    Type = source.Type,
                    Store = source.Store,
                    Products = source.Products
                        .Where(p => p.Product.Type == "inventory")
                        .Select(MapProduct)
                        .ToList(),
                    Status = source.Status,
                    Sub = source.Sub,
                    DiscountSum = source.DiscountSum,
                    DiscountPercent = source.DiscountPercent ?? 0,
                    Sum = source.Sum,
                    Qty = source.Qty,
                    Date = source.Date,
                    Comment = orderNumber,
                    Currency = "₴",
                    Cash = source.Accepted,
                    Change = source.Accepted - source.Sum > 0 ? source.Accepted - source.Sum : 0,
                    Number = orderNumber,
                    Uuid = source.Uuid,
                    SubType = string.Empty,
                    Price = string.Empty,
                    VatSum = source.VatSum,
                    Orders = source.Orders.Select(o => MapOrder(o, source)).ToList(),
                    ShiftNumber = source.ShiftNumber,
                    CasherName = source.CasherName,
                    ClientInfo = source.ClientInfo
                }
            };
        }

        /// <summary>
        /// The loan payment's order is mapped against its parent Sale, so Register and Shift come
        /// from the sale; its Sum is the payment's own, cash or not.
        /// </summary>
        public static CheckboxDTO.CheckboxLoanPaymentRequest MapToCheckboxLoanPaymentRequest(LoanPaymentDoc source, string token, string licenseKey, string loanPaymentId)
        {
            // Passing the sale as root means a cash payment first gets the sale's Accepted amount
            // as its Sum.
            var order = MapOrder(source.Order, source.Sale);
            // A cash payment of 300 on a sale that accepted 1000 is therefore sent as 300, not
            // 1000.
            order.Sum = source.Order.Sum;

            return new CheckboxDTO.CheckboxLoanPaymentRequest
            {
                Checkbox = new CheckboxInfo(token, licenseKey),
                LoanPaymentId = loanPaymentId,
                Order = order
            };
        }

        private static CheckboxDTO.ParticipantDTO MapParticipant(Participant source)
        {
            return new CheckboxDTO.ParticipantDTO
            {
                Id = source.Id,
                Name = source.Name,
                Type = source.Type
            };
        }

        /// <summary>
        /// Totals come from the wrapper and descriptive fields from its inner Product. Parts the
        /// source lacks, such as cost prices, group and categories, are filled with zeros or empty
        /// values.
        /// </summary>
        private static CheckboxDTO.CheckboxProductDTO MapProduct(ProductWrapper wrapper)
        {
            var product = wrapper.Product;
            // A 20.0 tax rate becomes tax code 20, and BonusDiscount is folded into DiscountSum
            // rather than sent separately.
            return new CheckboxDTO.CheckboxProductDTO
            {
                Id = wrapper.Id,
                Qty = wrapper.Qty,
                Price = wrapper.Price,
                Sub = wrapper.Sub,
                DiscountSum = wrapper.DiscountSum+wrapper.BonusDiscount,
                DiscountPercent = wrapper.DiscountPercent,
                Sum = wrapper.Sum,
                Vat = wrapper.Vat,
                VatSum = wrapper.VatSum,
                Prices = new CheckboxDTO.PricesDTO
                {
                    Cost = 0,
                    Purchase = 0,
                    Price = wrapper.Price
                },
                Product = new CheckboxDTO.ProductDTO
                {
                    Name = product.Name,
                    Sku = product.Sku,
                    Barcode = product.Barcode?.Split(',').FirstOrDefault()?.Trim() ?? string.Empty,
                    Code = product.Code,
                    UaCheckboxTaxCode = wrapper.Taxes?.Select(t => (int)t.Rate).ToList() ?? new List<int>(),
                    Unit = product.Unit,
                    Group = new CheckboxDTO.GroupDTO
                    {
                        Id = string.Empty,
                        Name = string.Empty,
                        Property = new List<object>()
                    },
                    Categories = new List<object>(),
                    Type = product.Type,
                    Container = new List<object>()
                }
            };
        }

        /// <summary>
        /// A cash order's Sum is the root's Accepted amount, not its own Sum; the same rule feeds
        /// the prepayment check in Sale. A loan payment sets its own Sum afterwards.
        /// </summary>
        private static CheckboxDTO.OrderDTO MapOrder(Order order, RootObject root)
        {
            // Number and Comment both use DocId, with Comment falling back to an empty string.
            // Because of the cash rule, the mapped Sum depends on the root as well as the order.
            return new CheckboxDTO.OrderDTO
            {
                Contragent = MapParticipant(order.Contragent),
                Store = order.Store,
                Type = order.Type,
                Source = order.Source,
                Cash = order.Cash,
                Date = order.Date,
                Status = order.Status,
                Number = order.DocId,
                Base = "Sale " + order.DocId,
                Comment = order.DocId ?? "",
                Sum = order.Cash ? root.Accepted : order.Sum,
                Register = root.Register,
                Shift = root.Shift
            };
        }
    }
}
