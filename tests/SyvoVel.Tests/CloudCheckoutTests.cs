/*
 * Runs each cloud checkout client (CheckboxUA, KasaManagerCheckboxUA, WebkassaKZ, NewCasKG)
 * through CloudCheckoutBoundObject against the local services it posts to, and checks status and
 * result_desc in the replies. Connect signs a client in and wraps it, Run sends one command and
 * returns the page's JSON reply, and Post calls a service directly to register the sales that the
 * returns quote. The services keep shifts, cash and checks between requests, so each test either
 * sets a known state first or asserts only what holds whatever an earlier test left behind.
 */
using System.Net.Http;
using System.Text;
using MilaTor.BoundObjects;
using MilaTor.Properties;
using Newtonsoft.Json.Linq;
using SyvoVel.Integrations.CashRegister.CloudCheckout.CheckboxUA.KasaManager;
using SyvoVel.Integrations.CashRegister.CloudCheckout.NewCasKG;
using SyvoVel.Integrations.CloudCheckout;
using SyvoVel.Integrations.CloudCheckout.CheckboxUA;
using SyvoVel.Integrations.CloudCheckout.WebkassaKZ;
using Xunit;

namespace SyvoVel.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these need because they
    /// change the static CheckboxUA.BaseAddress, Settings.Default and the services' shift state.
    /// </summary>
    [Collection("standins")]
    public class CloudCheckoutTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test here;
        /// BoundObjectRepliesToRequestsItCannotServe switches UseCloudCheckout off and puts nothing
        /// back.
        /// </summary>
        public CloudCheckoutTests() => Page.CloudCheckoutOn();

        private static CloudCheckoutBoundObject Connect(ICloudCheckout checkout, string login = Standins.Login)
        {
            Assert.Equal(0, checkout.SetNewToken(login, Standins.Password).Result);
            return new CloudCheckoutBoundObject(checkout);
        }

        private static JObject Run(CloudCheckoutBoundObject bound, string type, string json) => Page.Reply(page => bound.Run(type, json, page));

        private static JObject Post(string url, string json)
        {
            using (var client = new HttpClient())
            {
                // Webkassa answers error 1 to a request without an X-API-KEY header but accepts
                // any value in it; NewCas never reads the header.
                client.DefaultRequestHeaders.Add("X-API-KEY", "test");
                var response = client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                return JObject.Parse(response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void CheckboxSaleThenLoanPaymentOnItsRelationId()
        {
            var bound = Connect(new CheckboxUA("", Standins.LicenceKey));
            Run(bound, "open_shift", Standins.Sample("open_shift.json"));

            var sale = Run(bound, "sale_doc", Standins.Sample("sale_partial.json"));
            Assert.True((bool)sale["status"], (string)sale["result_desc"]);
            string relationId = (string)sale["check_info"]["relation_id"];
            Assert.False(string.IsNullOrEmpty(relationId));

            // The sample holds the placeholder RELATION_ID. Putting the sale's relation_id in its
            // place makes the sale the loan payment's basis, while the untouched sample below
            // quotes an unknown document.
            var loan = Run(bound, "loan_payment", Standins.Sample("loan_payment.json").Replace("RELATION_ID", relationId));
            Assert.True((bool)loan["status"], (string)loan["result_desc"]);
            Assert.Equal(relationId, (string)loan["check_info"]["relation_id"]);

            var unknown = Run(bound, "loan_payment", Standins.Sample("loan_payment.json"));
            Assert.Equal("Невідомий документ-підстава", (string)unknown["result_desc"]);
        }

        [Fact]
        public void CheckboxRefusesWrongPasswordAndClosedShift()
        {
            var checkout = new CheckboxUA("", Standins.LicenceKey);
            Assert.Equal(-1, checkout.SetNewToken(Standins.Login, "wrong").Result);
            var refused = Run(new CloudCheckoutBoundObject(checkout), "open_shift", "{}");
            Assert.Equal("Недійсний токен доступу або ключ ліцензії каси", (string)refused["result_desc"]);

            var bound = Connect(new CheckboxUA("", Standins.LicenceKey));
            // Its reply is not checked, so the test holds whether or not an earlier test left the
            // Checkbox shift open; only the close has to succeed.
            Run(bound, "open_shift", "{}");
            Assert.True((bool)Run(bound, "close_shift", "{}")["status"]);
            var closed = Run(bound, "cash_income", Standins.Sample("cash_income.json"));
            Assert.Equal((false, "Зміну не відкрито"), ((bool)closed["status"], (string)closed["result_desc"]));
        }

        [Fact]
        public void KasaManagerSale()
        {
            var bound = Connect(new KasaManagerCheckboxUA());
            // KasaManager keeps one shift for all requests and refuses a second open with 400. The
            // first open is not checked, and the asserted refusal comes whether or not a shift was
            // already open.
            Run(bound, "open_shift", "{}");
            var again = Run(bound, "open_shift", "{}");
            Assert.Equal((false, "Зміну вже відкрито"), ((bool)again["status"], (string)again["result_desc"]));

            var sale = Run(bound, "sale_doc", Standins.Sample("sale.json"));

            Assert.True((bool)sale["status"], (string)sale["result_desc"]);
            Assert.False(string.IsNullOrEmpty((string)sale["check_info"]["relation_id"]));
            Assert.True((bool)Run(bound, "close_shift", "{}")["status"]);
            Assert.Equal("Зміну не відкрито", (string)Run(bound, "close_shift", "{}")["result_desc"]);
        }

        [Fact]
        public void WebkassaCashMoveAndReturnOfARegisteredCheck()
        {
            var bound = Connect(new WebkassaKZ(Standins.Cashbox, false));
            // The cash income opens the Webkassa shift and puts cash in the box, because Webkassa
            // refuses a return whose cash is more than the box holds (error 10).
            var income = Run(bound, "cash_income", Standins.Sample("cash_income_webkassa.json"));
            Assert.True((bool)income["status"], (string)income["result_desc"]);

            // The sale is registered as WebkassaKZ.Sale would send it; Sale itself needs WPF.
            string token = (string)Post(WebkassaKZ.BaseAddress + "Authorize", $"{{\"login\":\"{Standins.Login}\",\"password\":\"{Standins.Password}\"}}")["data"]["token"];
            var check = (JObject)Post(WebkassaKZ.BaseAddress + "check", Standins.Sample("webkassa_check.json")
                .Replace("TOKEN", token).Replace("CASHBOX", Standins.Cashbox))["data"];
            var returnSale = JObject.Parse(Standins.Sample("return_sale_webkassa.json"));
            var basis = returnSale["kkminfo"]["check_info"];
            // Webkassa finds the basis by checkNumber and refuses it unless registrationNumber
            // matches its own, so both are copied from the registered sale.
            basis["checkNumber"] = check["checkNumber"];
            basis["dateTime"] = check["dateTime"];
            basis["registrationNumber"] = check["cashbox"]["registrationNumber"];

            var returned = Run(bound, "return_sale_doc", returnSale.ToString());

            Assert.True((bool)returned["status"], (string)returned["result_desc"]);
            Assert.NotEqual((string)check["checkNumber"], (string)returned["check_info"]["checkNumber"]);
            // The first return already counted its total against the sale. If the return gives
            // back the whole sale, 1000 say, the same return again makes 1000 + 1000 > 1000, and
            // Webkassa refuses it with code 9.
            var again = Run(bound, "return_sale_doc", returnSale.ToString());
            Assert.Equal("Error 9 - Сумма возврата превышает сумму чека-основания", (string)again["result_desc"]);
        }

        [Fact]
        public void NewCasShiftAndReturn()
        {
            var bound = Connect(new NewCasKG());
            // NewCas refuses closeDay with status 6 when no shift is open, so this reply is not
            // checked; it only makes sure the open below starts from a closed shift.
            Run(bound, "close_shift", "{}");
            var opened = Run(bound, "open_shift", Standins.Sample("open_shift.json"));
            Assert.True((bool)opened["status"], (string)opened["result_desc"]);
            Assert.Equal("0000000012345678", (string)opened["check_info"]["sourceFMNumber"]);

            // The sale is registered as NewCasKG.Sale would send it; Sale itself needs WPF.
            var receipt = Post("http://localhost:4445/fiscal/bills/openAndCloseRec", Standins.Sample("newcas_receipt.json"));
            // FD_NUMBER in the sample is replaced by the receipt's document number. The second,
            // untouched sample quotes a document NewCas never issued, so it gets status 7.
            var returned = Run(bound, "return_sale_doc", Standins.Sample("return_sale_newcas.json").Replace("FD_NUMBER", (string)receipt["fdNumber"]));
            var unknown = Run(bound, "return_sale_doc", Standins.Sample("return_sale_newcas.json"));

            Assert.True((bool)returned["status"], (string)returned["result_desc"]);
            Assert.Equal((7, "Чек-основание не найден"), ((int)unknown["result_code"], (string)unknown["result_desc"]));
            Assert.True((bool)Run(bound, "close_shift", "{}")["status"]);
        }

        [Fact]
        public void BoundObjectRepliesToRequestsItCannotServe()
        {
            var bound = new CloudCheckoutBoundObject(new NewCasKG());

            var unknown = Run(bound, "refund", "{}");
            Assert.Equal((false, "Unknown cloud checkout command: refund"), ((bool)unknown["status"], (string)unknown["result_desc"]));
            Assert.Equal("The request data could not be read", (string)Run(bound, "sale_doc", "null")["result_desc"]);
            Assert.Equal("The request data is not valid JSON", (string)Run(bound, "sale_doc", "sale")["result_desc"]);
            Assert.Equal("No cloud checkout is connected", (string)Run(new CloudCheckoutBoundObject(null), "open_shift", "{}")["result_desc"]);

            Settings.Default.UseCloudCheckout = false;
            var disabled = Run(bound, "open_shift", "{}");
            Assert.Equal((true, false, "Cloud checkout is switched off"),
                ((bool)disabled["status"], (bool)disabled["fiscal_status"], (string)disabled["result_desc"]));
        }

        [Fact]
        public void UnreachableServiceIsReported()
        {
            // Every CheckboxUA shares this static address, so it is changed only inside try and
            // put back in finally, which runs even when the assertion fails.
            string address = CheckboxUA.BaseAddress;
            try
            {
                CheckboxUA.BaseAddress = "http://127.0.0.1:9/";
                var reply = Run(new CloudCheckoutBoundObject(new CheckboxUA("", Standins.LicenceKey)), "open_shift", "{}");
                Assert.Equal("The cloud checkout service can't be reached", (string)reply["result_desc"]);
            }
            finally
            {
                CheckboxUA.BaseAddress = address;
            }
        }
    }
}
