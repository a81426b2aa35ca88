/*
 * Sends sync history and change-detection records to the server through a SyncManager, stamping
 * each request with the credentials given at construction. Content lists are turned into JSON
 * strings before sending. The four async methods catch and drop every exception and never look at
 * the result, so callers can't tell whether a call failed. TryPostSyncInputJob has no catch and
 * returns the wrapped response. The async methods contain no await, so they run synchronously on
 * the caller's thread.
 */
using SollaTro.Core.Business;
using SollaTro.Core.Entity.Requests;
using SollaTro.Core.Sync.Enum;
using SollaTro.Core.Sync.Model;
using SollaTro.Sync.Interface;
using Newtonsoft.Json;

namespace SollaTro.Sync.Provider
{
    public class ApiProvider : IAPIProvider
    {

        /// <summary>
        /// These three credential values are copied into every request at the moment it is built.
        /// </summary>
        private string userId { get; set; }
        private string username { get; set; }
        private string userToken { get; set; }
        public SyncManager syncManager;
        public ApiProvider(string userId, string username, string userToken)
        {
            this.userId = userId;
            this.username = username;
            this.userToken = userToken;
            // Each provider creates its own SyncManager; the field is public, so callers can
            // replace it before making calls.
            syncManager = new SyncManager();
        }

        public void UpdateToken(string newToken)
        {
            // Only the token changes, while the user id and name stay as they were given to the
            // constructor. Requests built after this call carry the new token.
            userToken = newToken;
        }

        /// <summary>
        /// Add history of status change file
        /// </summary>
        public async Task UpdateHistoryLog(List<DetailFileHistory> lsContent, List<DetailFileExtensionHistory> lsExt, string CurrentPath, EnumDorvonexSyncHistory Action, string version, string id, bool isFolder, long totalSize, EnumStatusDorvonexSyncHistory status)
        {
            // Any exception from serialization or the SyncManager call is caught and discarded
            // here.
            try
            {
                // CreateAt is the local clock in Unix milliseconds, taken when the request is
                // built. The two lists go out as JSON text in Content and Extension.
                UpdateHistoryRequest request = new UpdateHistoryRequest
                {
                    AccessToken = userToken,
                    UserId = userId,
                    UserName = username,
                    Content = JsonConvert.SerializeObject(lsContent),
                    Extension = JsonConvert.SerializeObject(lsExt),
                    CurrentPath = CurrentPath,
                    Version = version,
                    Action = (int)Action,
                    CreateAt = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    JobId = id,
                    IsFolder = isFolder,
                    Size = totalSize,
                    Status = (int)status
                };

                var response = syncManager.UpdateHistory(request);
                var error = response.ErrorCode;
            }
            catch (Exception)
            {
            }
        }

        public async Task AddDetectChangeItem(List<FileDetectChange> lsContent, string parentPath)
        {
            try
            {
                // Unlike the history requests, this one carries no user name, only the token, the
                // user id, the serialized list and the parent path.
                AddDetectChangeItemRequest request = new AddDetectChangeItemRequest
                {
                    AccessToken = userToken,
                    UserId = userId,
                    Content = JsonConvert.SerializeObject(lsContent),
                    ParentPath = parentPath
                };

                var response = syncManager.AddDetectChangeItem(request);
                var error = response.ErrorCode;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Write HistoryLog when start log
        /// </summary>
        public SyncHistoryPostResult TryPostSyncInputJob(string currentPath)
        {
            // Serializing null gives the JSON text "null" for Content and Extension. Action and
            // Status are fixed, and JobId and Version are left unset.
            UpdateHistoryRequest request = new UpdateHistoryRequest
            {
                AccessToken = userToken,
                UserId = userId,
                UserName = username,
                Content = JsonConvert.SerializeObject(null),
                Extension = JsonConvert.SerializeObject(null),
                CurrentPath = currentPath,
                Action = (int)EnumDorvonexSyncHistory.SYNC_INPUT_TO_Z,
                CreateAt = DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                IsFolder = false,
                Size = 0,
                Status = (int)EnumStatusDorvonexSyncHistory.ANALYZING
            };

            // An exception from UpdateHistory reaches the caller, because this method has no
            // try/catch.
            return SyncHistoryResults.From(syncManager.UpdateHistory(request));
        }

        /// <summary>
        /// Update status when finish log
        /// </summary>
        public async Task UpdateStatusHistoryLog(string? id, EnumStatusDorvonexSyncHistory status)
        {
            try
            {
                // The id may be null and is passed through as JobId. Only the token, the job id
                // and the status are sent.
                UpdateStatusHistoryRequest request = new UpdateStatusHistoryRequest
                {
                    AccessToken = userToken,
                    JobId = id,
                    Status = (int)status,
                };
                var response = syncManager.UpdateStatusHistory(request);
                var error = response.ErrorCode;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update size when finish log
        /// </summary>
        public async Task UpdateSizeHistoryLog(string? id, long size)
        {
            try
            {
                // Only the token, the job id and the size are sent. The user id and name are left
                // out.
                UpdateSizeHistoryRequest request = new UpdateSizeHistoryRequest
                {
                    AccessToken = userToken,
                    JobId = id,
                    Size = size,

                };

                var response = syncManager.UpdateSizeHistory(request);
                var error = response.ErrorCode;
            }
            catch (Exception)
            {
            }
        }
    }
}
