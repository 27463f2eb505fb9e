/*
 * Lists printer driver kinds; None is 0, the enum default.
 */
namespace SyvoVel.Integrations.Printer
{
    public enum PrinterType
    {
        None, FptrAtol, ShtrihM
    }
}
