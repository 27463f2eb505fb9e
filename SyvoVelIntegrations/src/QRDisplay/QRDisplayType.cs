/*
 * Lists one QR display kind, set explicitly to 0, the default value.
 */
namespace SyvoVel.Integrations.QRDisplay
{
    public enum QRDisplayType
    {
        Mertech = 0
    }
}
