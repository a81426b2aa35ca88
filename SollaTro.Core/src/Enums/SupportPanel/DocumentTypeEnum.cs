/*
 * Document categories numbered from 1, from MACHINE through OTHER 4.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum DocumentTypeEnum
{
    MACHINE = 1,
    USER,
    SOFTWARE,
    OTHER
}
