/*
 * Two platform families, Windows and Unix, that network code can tell apart.
 */
using System.Net.NetworkInformation;

namespace SollaTro.App.Services.Network;

public enum NetworkPlatform { Windows, Unix }
