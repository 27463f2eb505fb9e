/*
 * Lists check line content kinds; Text is 0, so unset lines use it.
 */
namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public enum WebkassaCheckLineType
    {
        Text,
        Image,
        QR
    }
}
