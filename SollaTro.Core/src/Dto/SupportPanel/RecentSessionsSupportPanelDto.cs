/*
 * Plain data pair of an Identify string and a panel type, without logic.
 */
using SollaTro.Core.Enums.SupportPanel;

namespace SollaTro.Core.Dto.SupportPanel;

public class RecentSessionsSupportPanelDto
{
    public string Identify { get; set; }
    public PanelTypeEnum Type { get; set; }
}
