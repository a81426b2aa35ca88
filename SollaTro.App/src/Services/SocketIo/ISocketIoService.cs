/*
 * Contract for connecting the socket service for a user and disconnecting it.
 */
using System.Threading.Tasks;

namespace SollaTro.App.Services.SocketIo;

public interface ISocketIoService
{
    bool IsConnected { get; }

    Task ConnectAsync(string userId);

    Task DisconnectAsync();
}
