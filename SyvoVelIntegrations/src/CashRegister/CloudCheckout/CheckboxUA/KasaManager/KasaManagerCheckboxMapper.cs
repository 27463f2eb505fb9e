/*
 * Converts a RootObject receipt into the document request sent for a sale or a return, with money
 * in hundredths and quantities in thousandths. Only products of type "inventory" become goods.
 * Each good, and the receipt as a whole, gets a single fixed-value discount when its discount sum
 * is positive. Every order becomes one cash or cashless payment. The isReturn flag is copied onto
 * every good, which is how one request shape serves both selling and returning.
 */
using SyvoVel.Integrations.Models.CloudCheckout;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager
{
    public static class KasaManagerCheckboxMapper
    {
        public static KasaManagerCheckboxDTO.KasaManagerCheckboxDocumentRequest MapToKasaManagerCheckboxDocumentRequest(RootObject source, bool isReturn)
        {
            // Print and Round are always true, and TechnicalReturn and AbsVizualizationValues
            // always false, whatever the receipt holds.
            return new KasaManagerCheckboxDTO.KasaManagerCheckboxDocumentRequest
            {
                CustomId = source.Uuid,
                Departament = source.Store,
                CashierName = source.CasherName,

                Discounts = source.DiscountSum > 0 ? new List<KasaManagerCheckboxDTO.Discount> { MapDiscount(source) } : null,

                Goods = source.Products
                .Where(p => p.Product.Type == "inventory")
                .Select(p => MapGood(p, isReturn))
                .ToList(),

                Payments = source.Orders
                .Select(o => MapPayment(o, source))
                .ToList(),

                Print = true,
                TechnicalReturn = false,
                Round = true,
                AbsVizualizationValues = false
            };
        }

        private static KasaManagerCheckboxDTO.Good MapGood(ProductWrapper wrapper, bool isReturn)
        {
            var product = wrapper.Product;

            var discounts = wrapper.DiscountSum > 0 ? new List<KasaManagerCheckboxDTO.Discount> { MapDiscount(wrapper) } : null;

            // Math.Round on decimal rounds halves to even, so a price of 12.345 becomes 1234.5 and
            // then 1234. A quantity of -1.5 becomes -1500 and Math.Abs makes it 1500, leaving the
            // direction to IsReturn.
            return new KasaManagerCheckboxDTO.Good
            {
                Code = wrapper.Id,
                Name = product.Name,
                Price = Math.Round(wrapper.Price * 100m), // Перевод в копейки
                Quantity = Math.Abs(Math.Round(wrapper.Qty * 1000m)), // Перевод в тысячные единицы

                Taxes = wrapper.Taxes?.Select(t => (int)t.Rate).ToList() ?? new List<int>(),

                Discounts = discounts,

                Uktzed = wrapper.Product.UaMarkingType,

                ExciseBarcodes = string.IsNullOrEmpty(wrapper.MarkingCode) ? null : new List<string> { wrapper.MarkingCode },
                Barcode = product.Barcode,

                IsReturn = isReturn,
                IsWinningsPayout = false
            };
        }

        /// <summary>
        /// Per-good discount: the whole DiscountSum as one value in hundredths, tagged with the
        /// same tax rates as the good. A null Taxes list gives an empty TaxCodes list.
        /// </summary>
        private static KasaManagerCheckboxDTO.Discount MapDiscount(ProductWrapper wrapper)
        {
            return new KasaManagerCheckboxDTO.Discount
            {
                Type = "DISCOUNT",
                Mode = "VALUE",
                Value = Math.Round(wrapper.DiscountSum * 100m), // Перевод в копейки
                Name = "DISCOUNT",
                TaxCodes = wrapper.Taxes?.Select(t => (int)t.Rate).ToList() ?? new List<int>()
            };
        }

        /// <summary>
        /// Receipt-level counterpart of the overload above, reading the discount sum and tax rates
        /// from the RootObject.
        /// </summary>
        private static KasaManagerCheckboxDTO.Discount MapDiscount(RootObject source)
        {
            return new KasaManagerCheckboxDTO.Discount
            {
                Type = "DISCOUNT",
                Mode = "VALUE",
                Value = Math.Round(source.DiscountSum * 100m), // Перевод в копейки
                Name = "DISCOUNT",
                TaxCodes = source.Taxes?.Select(t => (int)t.Rate).ToList() ?? new List<int>()
            };
        }

        /// <summary>
        /// A cash order reports the receipt's Accepted amount rather than its own Sum, while any
        /// other order reports its Sum. Both are scaled to hundredths, so an Accepted of 200.00
        /// gives 20000.
        /// </summary>
        private static KasaManagerCheckboxDTO.KasaManagerCheckboxDocPayment MapPayment(Order order, RootObject root)
        {
            var isCash = order.Cash;

            return new KasaManagerCheckboxDTO.KasaManagerCheckboxDocPayment
            {
                Type = isCash ? "CASH" : "CASHLESS",
                Value = isCash
                    ? Math.Round(root.Accepted * 100) // Перевод в копейки
                    : Math.Round(order.Sum * 100), // Перевод в копейки
                Label = isCash ? "Готівка" : "Картка",
            };
        }
    }
}
