/*
 * Lists cloud checkout services; None is 0, the default for unset values.
 */
namespace SyvoVel.Integrations.CloudCheckout
{
    public enum CloudCheckoutType
    {
        None,
        CheckboxUA,
        WebkassaKZ,
        NewCasKG
    }
}
