namespace SollaTro.Core.Entity.Requests
{
    /// <summary>
    /// A snapshot's new name and description.
    /// </summary>
    public class SnapshotUpdateRequest : BaseRequest
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
