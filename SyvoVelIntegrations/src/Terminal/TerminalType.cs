/*
 * Lists terminal kinds; with no None member, default 0 selects Sber.
 */
namespace SyvoVel.Integrations.Terminal
{
    public enum TerminalType
    {
        Sber, Alfa
    }
}
