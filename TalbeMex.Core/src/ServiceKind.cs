namespace TalbeMex.Core;

/// <summary>
/// Service line. All is zero and means no filter; an unset package kind maps to DorvoNex.
/// </summary>
public enum ServiceKind
{
    All = 0,
    DorvoNex = 1,
    RemoteFarm = 2,
    CpuHub = 3,
}
