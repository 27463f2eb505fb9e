/*
 * Declares an async QR display contract for showing an info QR or a payment QR and pushing
 * settings to a numbered display, with a synchronous result description.
 */
using SyvoVel.Integrations.Models.QRDisplay;
using SyvoVel.Integrations.Models.QRDisplay.MertechJsonModels;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.QRDisplay
{
    public interface IQRDisplay
    {
        Task<int> ShowInfoQR();
        Task<int> ShowPaymentQR(QRDisplayPaymentRequest request);
        Task<int> UpdateSettings(QRDisplaySettingsRequest settings, string qrDisplayNumber);
        string GetResultDescription();
    }
}
