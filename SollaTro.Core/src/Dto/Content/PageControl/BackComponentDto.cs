/*
 * Empty subclass of BasePageControlDto; every member it has is inherited.
 */
namespace SollaTro.Core.Dto.Content.PageControl;

public class BackComponentDto : BasePageControlDto
{
}
