/*
 * Stores string values by name; Set reports success as a bool and Get may return null.
 */
namespace SollaTro.App.Services.Session;

public interface ISecretStore
{
    bool Set(string name, string value);
    string? Get(string name);
    void Delete(string name);
}
