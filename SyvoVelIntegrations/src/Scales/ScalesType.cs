/*
 * Lists scale models; with no None member, an unset value selects CAS_SWN.
 */
namespace SyvoVel.Integrations.Scales
{
    public enum ScalesType
    {
        CAS_SWN, Massa_K, Mertech
    }
}
