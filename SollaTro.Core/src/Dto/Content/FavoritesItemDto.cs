/*
 * Declares a favorites item type that adds nothing to BaseItemDto.
 */
namespace SollaTro.Core.Dto.Content;

public class FavoritesItemDto : BaseItemDto
{
    
}
