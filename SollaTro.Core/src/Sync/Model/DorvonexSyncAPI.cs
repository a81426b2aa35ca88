/*
 * Holds the base address and relative endpoint paths of a sync history service; the paths have no
 * leading slash, so they append after the slash-terminated base.
 */
namespace SollaTro.Core.Sync.Model
{
    public class DorvonexSyncAPI
    {
        public const string BASE_URL_API = "https://sync-api.example/";

        public const string UPDATE_HISTORY = "api/DorvonexSync/update-gpuhubsync-history";
        public const string UPDATE_STATUS_HISTORY = "api/DorvonexSync/update-status-gpuhubsync-history";
        public const string UPDATE_SIZE_HISTORY = "api/DorvonexSync/update-size-gpuhubsync-history";

        public const string GET_SOFTWARE_X = "api/DorvonexSync/get-softwares-x-drive";
    }
}
