/*
 * Links a child job to its parent id, with a status that starts as ThucThi.
 */
using SollaTro.Core.Sync.Enum;

namespace SollaTro.Sync.Model
{
    public class ChildJobInfo
    {
        public string idParent { get; set; }

        public EnumStatusTranfer status { get; set; } = EnumStatusTranfer.ThucThi;
    }
}
