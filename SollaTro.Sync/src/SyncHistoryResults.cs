/*
 * Turns an execution result into a post outcome. Success is Accepted. A failure whose data carries
 * a public int StatusCode of 401 is Unauthorized, and any other failure is Failed.
 */
using System.Reflection;
using SollaTro.Core.Common;

namespace SollaTro.Sync;

public static class SyncHistoryResults
{
    public static SyncHistoryPostResult From(ExecutionResult result)
    {
        if (result.Result == ExecutionResult.Status.Success)
            return SyncHistoryPostResult.Accepted;
        return StatusCode(result.Data) == 401
            ? SyncHistoryPostResult.Unauthorized
            : SyncHistoryPostResult.Failed;
    }

    private static int? StatusCode(object? data)
        => data?.GetType().GetProperty("StatusCode", BindingFlags.Instance | BindingFlags.Public)?.GetValue(data) is int code ? code : null;
}
