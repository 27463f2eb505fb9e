namespace SyvoVel.Integrations.CashRegister.CloudCheckout
{
    public enum FiscalizationType
    {
        /// <summary>
        /// The values are 0, 1 and 2 in declared order; keep that order if they travel as numbers.
        /// </summary>
        Const, //фискализация по настройке
        Request, //требовать в кассе
        CashOnRequest //Наличными - фискализация без  заполнения плательщика
    }
}
