/*
 * A plain record of one IP address bound to an interface. Lifetimes and flags are strings, so any
 * parsing is left to the caller. InterfaceIndex links the address to the NetworkAdapter with the
 * same index.
 */
using System;

namespace SollaTro.Core.Entity.Network
{
    public class NetworkIpAddress
    {
        public string IPAddress { get; set; }

        public int InterfaceIndex { get; set; }

        public string InterfaceAlias { get; set; }

        public string AddressFamily { get; set; }

        public string Type { get; set; }

        public int PrefixLength { get; set; }

        public string PrefixOrigin { get; set; }

        public string SuffixOrigin { get; set; }

        public string AddressState { get; set; }

        public string ValidLifetime { get; set; }

        public string PreferredLifetime { get; set; }

        public string SkipAsSource { get; set; }

        public string PolicyStore { get; set; }
    }
}
