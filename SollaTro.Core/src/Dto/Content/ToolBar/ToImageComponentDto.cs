namespace SollaTro.Core.Dto.Content.ToolBar
{
    /// <summary>
    /// <para>ROLE: Dto for ToImageComponent</para>
    /// </summary>
    internal class ToImageComponentDto
    {
    }
}
