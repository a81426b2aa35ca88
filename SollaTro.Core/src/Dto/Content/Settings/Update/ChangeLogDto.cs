/*
 * Change log entry whose Details holds nested entries of the same type.
 */
namespace SollaTro.Core.Dto.Content.Settings.Update;

public class ChangeLogDto
{
    public string Title { get; set; }
    public DateTime Released { get; set; }
    public List<ChangeLogDto> Details { get; set; }
}
