/*
 * Pairs a suggestion Name with an IsChose selection flag.
 */
namespace SollaTro.Core.Entity.Machine;

public class SuggestionRatingEntity
{
    public string Name { get; set; }

    public bool IsChose { get; set; }
}
