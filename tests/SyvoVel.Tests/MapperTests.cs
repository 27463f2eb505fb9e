/*
 * Checks the mappers that turn the till's RootObject sale into requests for the Checkbox,
 * Webkassa, NewCas and KasaManager cloud checkouts, plus the small code tables beside them. Every
 * test starts from the one JSON sale built by Sale, changes a field or two, maps it and compares
 * fields of the request. The asserted numbers all trace back to that sale: sum 4200, accepted
 * 5000, a cash order of 3000 and a card order of 1200.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager;
using SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
using SyvoVel.Integrations.Models.CloudCheckout;
using SyvoVel.Integrations.Printer;
using Xunit;

namespace SyvoVel.Tests
{
    public class MapperTests
    {
        /// <summary>
        /// A sale as the till sends it: an inventory line taxed at 20% with a bonus discount and a
        /// marking code, a service line, a cash and a card order; 5000 accepted on a sum of 4200.
        /// </summary>
        internal static RootObject Sale(string type = "sales") => JsonConvert.DeserializeObject<RootObject>(@"{
            'type': '" + type + @"', 'uuid': 'U-1', 'sum': 4200, 'accepted': 5000, 'discount_sum': 0,
            'store': 'S1', 'casher_name': 'Olena', '_register': 'R1', '_shift': 'SH1',
            'from': {'_id': 'f'}, 'to': {'_id': 't'},
            'products': [
                {'_id': 'p1', 'qty': 2, 'price': 1500, 'sum': 3000, 'discount_sum': 50, 'bonus_discount': 10, 'nsp': -1,
                 'marking_code': '0104600000000000215abc', 'taxes': [{'rate': 20}],
                 'product': {'name': 'Milk', 'type': 'inventory', 'barcode': '111, 222', 'code': 'A1', 'unit': 'шт'}},
                {'_id': 'p2', 'qty': 1, 'price': 1200, 'sum': 1200, 'nsp': 2,
                 'product': {'name': 'Delivery', 'type': 'service', 'code': 'S1'}}
            ],
            'orders': [
                {'doc_id': 'D-7', 'cash': true, 'sum': 3000, 'contragent': {'_id': 'c'}},
                {'doc_id': 'D-8', 'cash': false, 'sum': 1200, 'terminal_name': 'Pos 1', 'contragent': {'_id': 'c'}}
            ],
            'kkminfo': {'check_info': {'checkNumber': '77', 'registrationNumber': 'REG', 'total': 4200,
                                       'sourceFMNumber': 'FM1', 'sourceFDNumber': 'FD9'}}
        }");

        [Fact]
        public void CheckboxDocumentSendsInventoryWithChangeAndCashOrderAtAccepted()
        {
            // The true argument makes the request a return even though the sale's type is sales.
            var request = CheckboxMapper.MapToCheckboxDocumentRequest(Sale(), "token", "key", true);
            var doc = request.Doc;

            Assert.True(request.IsReturn);
            // Only the inventory line is sent; the service line is left out.
            Assert.Equal("Milk", Assert.Single(doc.Products).Product.Name);
            // 60 = discount_sum 50 + bonus_discount 10.
            Assert.Equal(60, doc.Products[0].DiscountSum);
            Assert.Equal(new[] { 20 }, doc.Products[0].Product.UaCheckboxTaxCode);
            // Of the comma-separated barcodes 111, 222 only the first is kept.
            Assert.Equal("111", doc.Products[0].Product.Barcode);
            // Change is accepted minus sum, 5000 - 4200 = 800; the number is the first order's
            // doc_id.
            Assert.Equal(800, doc.Change);
            Assert.Equal("D-7", doc.Number);
            // The cash order is sent at the accepted 5000 rather than its own 3000, the card order
            // at 1200, and orders take the sale's _register.
            Assert.Equal(new decimal[] { 5000, 1200 }, doc.Orders.Select(o => o.Sum));
            Assert.Equal("R1", doc.Orders[1].Register);
        }

        [Fact]
        public void CheckboxLoanPaymentInCashSendsItsOwnSum()
        {
            // Order and Sale come from separate Sale() calls, so lowering the order to 200 leaves
            // the sale untouched.
            var loan = new LoanPaymentDoc { Order = Sale().Orders[0], Sale = Sale() };
            loan.Order.Sum = 200;

            // In a loan payment the cash order keeps its own 200 instead of being raised to the
            // accepted amount.
            Assert.Equal(200, CheckboxMapper.MapToCheckboxLoanPaymentRequest(loan, "token", "key", "R-1").Order.Sum);
        }

        [Fact]
        public void CheckboxChangeIsNeverNegative()
        {
            var sale = Sale();
            // Accepted 4000 is below the sum 4200, and with no orders there is no doc_id to take.
            sale.Accepted = 4000;
            sale.Orders.Clear();

            var doc = CheckboxMapper.MapToCheckboxDocumentRequest(sale, "token", "key", false).Doc;

            // 4000 - 4200 would be -200, so change is held at 0, and the number is empty rather
            // than null.
            Assert.Equal(0, doc.Change);
            Assert.Equal(string.Empty, doc.Number);
        }

        [Fact]
        public void WebkassaDocumentBacksVatOutAndExtendsCashByChange()
        {
            var document = WebkassaMapper.MapToWebkassaDocument(Sale("return_sales"), "T", "CB", true, 57);

            var position = Assert.Single(document.Positions);
            Assert.Equal(20, position.TaxPercent);
            // The VAT inside the 3000 line at 20% is 3000 x 20 / 120 = 500.00, paired with TaxType
            // 100; only the inventory line becomes a position.
            Assert.Equal(500.00m, position.Tax);
            Assert.Equal(100, position.TaxType);
            // return_sales maps to operation type 3 and paper width 57 to paper kind 3.
            Assert.Equal(3, document.OperationType);
            Assert.Equal(3, document.PaperKind);
            Assert.Equal(800, document.Change);
            // The cash payment is widened by the change, 3000 + 800 = 3800 with type 0, while the
            // card payment stays 1200 with type 1.
            Assert.Equal(new[] { (3800m, 0), (1200m, 1) }, document.Payments.Select(p => (p.Sum, p.PaymentType)));
            // The return basis quotes checkNumber from kkminfo.check_info.
            Assert.Equal("77", document.ReturnBasisDetails.CheckNumber);
        }

        [Fact]
        public void WebkassaTaxFreeLineKeepsZeroTax()
        {
            var sale = Sale();
            sale.Products[0].Product.TaxFree = true;

            var document = WebkassaMapper.MapToWebkassaDocument(sale, "T", "CB", false, 80);

            // A tax-free line gets zero percent, tax and type despite its 20% tax entry; a plain
            // sale maps to operation type 2 with no return basis.
            Assert.Equal((0, 0m, 0), (document.Positions[0].TaxPercent, document.Positions[0].Tax, document.Positions[0].TaxType));
            Assert.Equal(2, document.OperationType);
            Assert.Null(document.ReturnBasisDetails);
        }

        [Fact]
        public void WebkassaCodesRefuseUnknownValues()
        {
            // Cash operation names match regardless of case; unknown operation names, document
            // types and paper widths throw a plain Exception instead of mapping to a default.
            Assert.Equal(0, WebkassaMapper.MapCashOperationType("DEBIT"));
            Assert.Equal(1, WebkassaMapper.MapCashOperationType("credit"));
            Assert.Throws<Exception>(() => WebkassaMapper.MapCashOperationType("in"));
            Assert.Throws<Exception>(() => WebkassaMapper.MapDocumentOperationType("refund"));
            Assert.Equal(0, WebkassaMapper.MapPaperKind(80));
            Assert.Throws<Exception>(() => WebkassaMapper.MapPaperKind(58));
        }

        [Fact]
        public void NewCasReturnQuotesSourceReceipt()
        {
            var sale = Sale("return_sales");
            // The capitalised Inventory still maps to the Good calculation type.
            sale.Products[0].Product.Type = "Inventory";
            var document = NewCasMapper.MapToNewCasDocument(sale, true);

            Assert.Equal((int)NewCasDTO.RecType.ReturnIncome, document.RecType);
            // The return names the source fiscal memory and document numbers from check_info, and
            // unlike the Checkbox and Webkassa mappings it keeps the service line too.
            Assert.Equal(("FM1", "FD9"), (document.SourceFMNumber, document.SourceFDNumber));
            Assert.Equal(2, document.Goods.Count);
            var good = document.Goods[0];
            // The 20% tax becomes VatRate 20 with StRate 0 on the line whose nsp is -1.
            Assert.Equal((20m, 0m, (int)NewCasDTO.CalcType.Good), (good.VatRate.Value, good.StRate.Value, good.CalcType.Value));
            Assert.Equal(("Delivery", (int)NewCasDTO.CalcType.Service), (document.Goods[1].ItemName, document.Goods[1].CalcType.Value));
            // The cash item is titled Наличными, the card item by its terminal_name, and only the
            // cash item is marked paid.
            Assert.Equal(new[] { (0, "Наличными", true), (1, "Pos 1", false) },
                document.PayItems.Select(p => (p.PayType, p.Title, p.Paid.Value)));
        }

        [Fact]
        public void NewCasSaleHasNoSourceAndRefusesUnknownType()
        {
            // Serialized with Json.NET, a sale's request leaves out the source receipt fields
            // entirely.
            var json = JsonConvert.SerializeObject(NewCasMapper.MapToNewCasDocument(Sale(), false));

            Assert.DoesNotContain("sourceFMNumber", json);
            Assert.Equal((int)NewCasDTO.CalcType.Service, NewCasMapper.MapCalcType("SERVICE"));
            Assert.Throws<Exception>(() => NewCasMapper.MapRecType("cash"));
        }

        [Fact]
        public void KasaManagerSendsMinorUnits()
        {
            var sale = Sale();
            // A negative quantity is sent as a positive one flagged as a return.
            sale.Products[0].Qty = -1.5m;

            var request = KasaManagerCheckboxMapper.MapToKasaManagerCheckboxDocumentRequest(sale, true);

            var good = Assert.Single(request.Goods);
            // Money goes in minor units and quantity in thousandths: price 1500 x 100 = 150000,
            // quantity |-1.5| x 1000 = 1500.
            Assert.Equal((150000m, 1500m, true), (good.Price, good.Quantity, good.IsReturn));
            Assert.Equal(new[] { "0104600000000000215abc" }, good.ExciseBarcodes);
            // The line discount is discount_sum 50 x 100 = 5000, and the receipt itself carries no
            // discount list.
            Assert.Equal(5000, Assert.Single(good.Discounts).Value);
            Assert.Null(request.Discounts);
            // Cash is sent at the accepted 5000 as 500000, card at 1200 as 120000.
            Assert.Equal(new[] { ("CASH", 500000m), ("CASHLESS", 120000m) }, request.Payments.Select(p => (p.Type, p.Value)));
        }

        [Fact]
        public void TaxTypesMapToBits()
        {
            Assert.Equal(2, TaxTypeMapper.GetTaxType("04"));
            Assert.Equal(0, TaxTypeMapper.GetTaxType("06"));
        }

        [Theory]
        [InlineData("Кв. м", 32)]
        [InlineData(" М2 ", 32)]
        [InlineData(null, 255)]
        [InlineData("ящик", 255)]
        public void UnitsMapToTag2108(string unit, int code)
        {
            // Both spellings of square metres, spaces around М2 included, give 32; null and units
            // without a match give 255.
            Assert.Equal(code, FnsTag2108Mapper.Tag2108(unit));
        }
    }
}
