/*
 * Empty subclass of BasePageControlDto; all of its members are inherited.
 */
namespace SollaTro.Core.Dto.Content.PageControl;

public class ForwardComponentDto : BasePageControlDto
{
}
