/*
 * Lists three log severities; Info is 0, the default when unset.
 */
namespace SyvoVel.CSDebug
{
    public enum LogType { Info, Warn, Error }
}
