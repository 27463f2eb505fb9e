/*
 * Declares an async payment terminal contract for getting the terminal ID, closing a shift,
 * payments and returns, with synchronous RRN and check text getters.
 */
using System.Threading.Tasks;
using SyvoVel.Integrations.Models.Terminal;

namespace SyvoVel.Integrations.Terminal
{
    public interface ITerminal
    {
        Task<string> GetTerminalID();
        Task<int> CloseShift();
        Task<int> Payment(TerminalRequest request);
        Task<int> Return(TerminalRequest request);
        Task<int> ReturnRRN(TerminalRequest request);
        string GetRRN();
        string GetCheck();
    }
}
