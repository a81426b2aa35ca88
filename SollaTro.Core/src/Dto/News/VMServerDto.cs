/*
 * Extends VMServer with display-only string fields: master name, package name, disk image path,
 * status text, ping and message text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Server;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Enums.Rental;

namespace SollaTro.Core.Dto.News
{
    public class VMServerDto : VMServer
    {
        public string VmMasterName { get; set; }
        public string PackageName { get; set; }
        public string VhdxPath { get; set; }
        public string StatusText { get; set; }
        public string Ping { get; set; }
        public string MessageText { get; set; }
    }
}
