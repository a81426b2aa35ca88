/*
 * Rating kinds; only MACHINE, with value 1, is defined.
 */
namespace SollaTro.Core.Enums.Tasks;

public enum RatingType
{
    MACHINE = 1,
}
