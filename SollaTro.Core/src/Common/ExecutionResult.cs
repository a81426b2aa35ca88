/*
 * Carries one call's payload, status, message and error code; Result starts as Failed until it is
 * set.
 */
namespace SollaTro.Core.Common;

#nullable disable
public class ExecutionResult
{
    public object Data { get; set; }
    public Status Result { get; set; } = Status.Failed;
    public string Message { get; set; }
    public int ErrorCode { get; set; }
    public enum Status
    {
        Success, Failed,
        // The promotion dialogs' spellings of Success.
        Ok = Success, Completed = Success
    }
}
