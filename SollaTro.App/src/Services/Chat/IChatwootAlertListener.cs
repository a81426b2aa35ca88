/*
 * Declares a listener that is started for one user, given an id and username, and later stopped.
 */
using System.Threading.Tasks;

namespace SollaTro.App.Services.Chat;

public interface IChatwootAlertListener
{
    Task StartAsync(string userId, string username);
    Task StopAsync();
}
