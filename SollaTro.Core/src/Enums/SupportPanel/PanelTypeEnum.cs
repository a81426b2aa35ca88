/*
 * Panel kinds: MACHINE is 1 and USER is 2.
 */
namespace SollaTro.Core.Enums.SupportPanel;

public enum PanelTypeEnum
{
    MACHINE = 1,
    USER
}
