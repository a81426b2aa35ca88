/*
 * Informations bundles a UserSystemInformationDto, the SettingsEntity and a list of recent
 * sessions, while TicketGraphEntity pairs a Day label with an integer Number.
 */
using SollaTro.Core.Dto.AppSupport;
using SollaTro.Core.Dto.SupportPanel;
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.AppSupport;

public class Informations
{
    public UserSystemInformationDto User { get; set; }
    public SettingsEntity Settings { get; set; }
    public List<RecentSessionsSupportPanelDto> LsRecentSessions { get; set; }
}


public class TicketGraphEntity
{
    public string Day { get; set; }
    public int Number { get; set; }
}
