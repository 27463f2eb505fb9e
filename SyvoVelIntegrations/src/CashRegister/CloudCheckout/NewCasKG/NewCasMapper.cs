/*
 * Translates the program's receipt model into NewCasDTO request bodies and turns a service reply
 * into NewCasCheckInfo. Type strings are matched case-insensitively by lowering them first.
 * NewCasKG calls these methods for sales, for returns and for every reply that carries a fiscal
 * document number.
 */
using SyvoVel.Integrations.Models.CloudCheckout;
using System;
using System.Linq;

namespace SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG
{
    public class NewCasMapper
    {
        /// <summary>
        /// Products whose type is null or is neither inventory nor service are dropped, while every
        /// order becomes a payment item; Discounts is never set, so it is omitted from the JSON.
        /// For returns, source.KkmInfo.CheckInfo must be present.
        /// </summary>
        public static NewCasDTO.NewCasDocument MapToNewCasDocument(RootObject source, bool isReturn) => new NewCasDTO.NewCasDocument()
        {
            RecType = MapRecType(source.Type),
            SourceFMNumber = isReturn ? source.KkmInfo.CheckInfo.SourceFMNumber : null,
            SourceFDNumber = isReturn ? source.KkmInfo.CheckInfo.SourceFDNumber : null,
            Goods = source.Products
                .Where(p => p.Product.Type?.ToLower() == "inventory" || p.Product.Type?.ToLower() == "service")  // Фильтруем товары по типу
                .Select(p => MapNewCasGood(p))
                .ToList(),  // Преобразуем коллекцию продуктов
            PayItems = source.Orders.Select(o => MapNewCasPayment(o)).ToList()  // Преобразуем коллекцию заказов
        };

        public static NewCasDTO.NewCasCheckInfo MapToNewCasCheckInfo(NewCasDTO.NewCasResponse responseData) => new NewCasDTO.NewCasCheckInfo()
        {
            SourceFDNumber = responseData.FdNumber,
            SourceFMNumber = responseData.FmNumber
        };

        /// <summary>
        /// VatRate takes only the first tax's rate cast to int, or 0 when Taxes is null or empty;
        /// StRate turns a zero or negative Nsp into 0, and a missing marking code becomes an empty
        /// string.
        /// </summary>
        private static NewCasDTO.NewCasGood MapNewCasGood(ProductWrapper wrapper) => new NewCasDTO.NewCasGood()
        {
            Count = wrapper.Qty,
            Price = wrapper.Price,
            ItemName = wrapper.Product.Name,
            Article = wrapper.Product.Code,
            CalcType = MapCalcType(wrapper.Product.Type),
            VatRate = wrapper.Taxes?.Select(t => (int)t.Rate).FirstOrDefault() ?? 0,
            StRate = wrapper.Nsp > 0 ? wrapper.Nsp : 0,
            Mark = wrapper.MarkingCode ?? "",
            Unit = wrapper.Product.Unit,
            Total = wrapper.Sum
        };

        /// <summary>
        /// A non-cash order with a blank TerminalName gets a fixed cashless title; cash orders
        /// always get a fixed cash title and Paid set to true.
        /// </summary>
        private static NewCasDTO.NewCasPayment MapNewCasPayment(Order order) => new NewCasDTO.NewCasPayment()
        {
            PayType = !order.Cash ? 1 : 0,
            Total = order.Sum,
            Title = order.Cash ? "Наличными" : string.IsNullOrWhiteSpace(order.TerminalName) ? "Безналичными" : order.TerminalName,
            Paid = order.Cash,
        };


        /// <summary>
        /// Converts the docment type string to the enum value
        /// </summary>
        /// <param name="recType"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static int MapRecType(string recType)
        {
            // Only sales and return_sales are accepted, in any letter case; anything else throws,
            // which aborts the whole document mapping.
            switch (recType.ToLower())
            {
                case "sales": return (int)NewCasDTO.RecType.Income;
                case "return_sales": return (int)NewCasDTO.RecType.ReturnIncome;
                default: throw new Exception("Unknown document operation type.");
            }
        }

        /// <summary>
        /// Converts the product type to the fiscal core specific type
        /// </summary>
        /// <param name="calcType"></param>
        /// <returns></returns>
        public static int MapCalcType(string calcType)
        {
            // Any type other than service, including inventory, maps to Good; the sale path only
            // passes non-null types that survived the filter.
            if (calcType.ToLower() == "service") 
                return (int)NewCasDTO.CalcType.Service;
            return (int)NewCasDTO.CalcType.Good;
        }
    }
}
