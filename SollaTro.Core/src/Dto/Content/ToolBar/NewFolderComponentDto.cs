namespace SollaTro.Core.Dto.Content.ToolBar
{
    /// <summary>
    /// <para>ROLE: Dto for NewFolderComponent</para>
    /// </summary>
    public class NewFolderComponentDto : BaseToolItemDto
    {
    }
}
