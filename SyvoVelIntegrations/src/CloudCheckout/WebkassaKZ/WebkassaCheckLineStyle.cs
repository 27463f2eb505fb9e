/*
 * Lists check line styles; Ordinary is 0, so unset lines use it.
 */
namespace SyvoVel.Integrations.CloudCheckout.WebkassaKZ
{
    public enum WebkassaCheckLineStyle
    {
        Ordinary,
        Bold
    }
}
