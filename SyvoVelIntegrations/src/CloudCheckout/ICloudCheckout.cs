/*
 * Declares the contract a cloud fiscal register back end implements. It covers token refresh,
 * shift open and close, cash in and out, sales, returns and loan payments, each as an async call
 * that yields an int status. Name, description and check-info accessors are synchronous.
 */
using SyvoVel.Integrations.Printer;
using SyvoVel.Integrations.Models.CloudCheckout;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.CloudCheckout
{
    public interface ICloudCheckout
    {
        string GetName();
        string GetResultDescription();
        object GetCheckInfo();

        //изменить (обновить) созданный ранее токен (авторизоваться)
        Task<int> SetNewToken(string name, string password);

        Task<int> OpenShift(CloudCheckoutShiftInfo shiftInfo);
        /// <summary>
        /// receiptSize is passed to closing, sale, return and loan-payment calls, but not to the
        /// cash income and outcome calls.
        /// </summary>
        Task<int> CloseShift(CloudCheckoutShiftInfo shiftInfo, int receiptSize);
        Task<int> CashIncome(CloudCheckoutOrder order);
        Task<int> CashOutcome(CloudCheckoutOrder order);
        Task<int> Sale(RootObject rootObject, int receiptSize, int fiscalizationType);
        Task<int> ReturnSale(RootObject rootObject, int receiptSize);
        Task<int> LoanPayment(LoanPaymentDoc rootObject, int receiptSize);
    }
}
