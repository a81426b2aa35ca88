/*
 * Document states: DRAFT is 1 and PUBLIC is 2.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum DocumentStatusEnum
{
    DRAFT = 1,
    PUBLIC
}
