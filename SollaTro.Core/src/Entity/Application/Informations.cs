/*
 * Groups a UserInformationDto, the SettingsEntity and a list of recent sessions;
 * AppSupport.Informations has the same shape but a different user DTO.
 */
using SollaTro.Core.Dto.SupportPanel;
using SollaTro.Core.Dto.User;
using SollaTro.Core.Entity.Settings;

namespace SollaTro.Core.Entity.Application;

public class Informations
{
    public UserInformationDto User { get; set; }
    public SettingsEntity Settings { get; set; }
    public List<RecentSessionsSupportPanelDto> LsRecentSessions { get; set; }
}
