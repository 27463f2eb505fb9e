/*
 * Declares async checks of a marking code and of a connection, each returning an int code with a
 * string.
 */
using SyvoVel.Integrations.Models.Application;
using System.Threading.Tasks;

namespace SyvoVel.Integrations.Application
{
    public interface IApplication
    {
        Task<(int, string)> CheckTspiotMarking(CheckMarkingRequest request);
        Task<(int, string)> CheckTspiotConnection();
    }
}
