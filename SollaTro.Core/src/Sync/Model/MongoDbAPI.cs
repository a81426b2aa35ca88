/*
 * Collects the base address and relative paths of a sync item service for adding, updating and
 * deleting items, fetching them by local id, path or parent, listing all items, and searching by
 * name. The paths have no leading slash, so they join directly after the slash-terminated base
 * address.
 */
namespace SollaTro.Core.Sync.Model
{
    public class MongoDbAPI
    {
        public const string BASE_URL_API = "https://sync2-api.example/";

        public const string ADD_ITEM = "api/sync/add-item";
        public const string ADD_ITEMS = "api/sync/add-items";

        public const string UPDATE_ITEMS = "api/sync/update-items";
        public const string DELETE_ITEMS = "api/sync/delete-items";

        public const string UPDATE_ITEM_BY_LOCAL_ID = "api/sync/update-item-by-local-id";
        public const string DELETE_ITEM_BY_LOCAL_ID = "api/sync/delete-item-by-local-id";

        public const string DELETE_FOLDER_BY_PATH = "api/sync/delete-folder-by-path";

        public const string GET_ITEM_BY_LOCAL_ID = "api/sync/get-item-by-local-id";
        public const string GET_ITEM_BY_PATH = "api/sync/get-item-by-path";

        /// <summary>
        /// The constant's name ends in ID, but the path it holds ends in "get-item-by-parent".
        /// </summary>
        public const string GET_ITEM_BY_PARENT_ID = "api/sync/get-item-by-parent";
        public const string GET_ALL_ITEM = "api/sync/get-all-item";

        public const string SEARCH_ITEM_BY_NAME = "api/sync/search-item-by-name";
    }

}
