/*
 * Toolbar item type carrying only the inherited description and enabled flag.
 */
namespace SollaTro.Core.Dto.Content.ToolBar
{
    public class DownloadComponentDto : BaseToolItemDto
    {
    }
}
