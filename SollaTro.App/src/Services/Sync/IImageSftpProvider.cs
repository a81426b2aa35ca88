/*
 * Contract for opening, exposing through Current, and closing an SFTP provider connection.
 */
using SollaTro.Sync.Provider;

namespace SollaTro.App.Services.Sync;

public interface IImageSftpProvider
{
    bool IsConnected { get; }

    SftpProvider Current { get; }

    bool Connect(string username, string userId, string password);

    void Disconnect();
}
