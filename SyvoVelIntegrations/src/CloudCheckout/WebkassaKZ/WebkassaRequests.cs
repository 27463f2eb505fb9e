/*
 * Request bodies serialized with Newtonsoft.Json, each property written under the name in its
 * JsonProperty attribute. Each class is filled through its constructor; WebkassaCashRequest
 * converts its operation-type string to an integer code while it is being built.
 */
namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    using SyvoVel.Integrations.Models.CloudCheckout;

    using Newtonsoft.Json;

    public class WebkassaCashRequest
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("cashboxUniqueNumber")]
        public string CashboxUniqueNumber { get; set; }

        [JsonProperty("operationType")]
        public int OperationType { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }

        [JsonProperty("externalCheckNumber")]
        public string ExternalCheckNumber { get; set; }


        /// <summary>
        /// The operation type goes through MapCashOperationType, so an unknown type throws here and
        /// no request object is created.
        /// </summary>
        public WebkassaCashRequest(
            string token,
            string cashboxUniqueNumber,
            string operationType,
            decimal sum,
            string externalCheckNumber)
        {
            Token = token;
            CashboxUniqueNumber = cashboxUniqueNumber;
            OperationType = WebkassaMapper.MapCashOperationType(operationType);
            Sum = sum;
            ExternalCheckNumber = externalCheckNumber;
        }
    }

    public class WebkassaAuthorizeRequest
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        public WebkassaAuthorizeRequest(string login, string password)
        {
            this.Login = login;
            this.Password = password;
        }
    }

    /// <summary>
    /// Carries just the session token and cashbox number, under the same JSON names the cash
    /// request uses.
    /// </summary>
    public class WebkassaInfo
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("cashboxUniqueNumber")]
        public string CashboxUniqueNumber { get; set; }

        public WebkassaInfo(string token, string cashboxUniqueNumber)
        {
            Token = token;
            CashboxUniqueNumber = cashboxUniqueNumber;
        }
    }

}
