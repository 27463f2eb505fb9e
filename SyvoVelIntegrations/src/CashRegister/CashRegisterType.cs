/*
 * Lists cash register kinds; None is 0, the default for unset values.
 */
namespace SyvoVel.Integrations.CashRegister
{
    public enum CashRegisterType
    {
        None,
        Kkm,
        CloudCheckout
    }
}
