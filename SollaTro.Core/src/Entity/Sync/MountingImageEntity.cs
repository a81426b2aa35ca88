namespace SollaTro.Core.Entity.Sync
{
    /// <summary>
    /// Records the drive letter an image is mounted at on machine VmMachineId.
    /// </summary>
    public class MountingImageEntity
    {
        public int Id { set; get; }
        public int VmMachineId { set; get; }
        public string Letter { set; get; }
        public int Status { set; get; }
    }
}
