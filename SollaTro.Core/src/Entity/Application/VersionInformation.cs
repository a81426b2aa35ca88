/*
 * Describes one version record: its ID, version string, description, an importance flag and a
 * ChangeLogDto change log.
 */
using SollaTro.Core.Dto.Content.Settings.Update;

namespace SollaTro.Core.Entity.Application;

public class VersionInformation
{
    public int Id { get; set; }
    public string Version { get; set; }
    public string Description { get; set; }
    public bool Important { get; set; }
    public ChangeLogDto ChangeLog { get; set; }
}
