namespace TalbeMex.Core;

/// <summary>
/// Boot progress steps, in the order shown.
/// </summary>
public enum BootStep
{
    Initialize = 0,
    Optimizing,
    Transfering,
    Finishing,
}
