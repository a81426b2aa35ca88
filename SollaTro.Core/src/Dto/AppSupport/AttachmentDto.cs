/*
 * Carries one attachment's id, its base64 text and decoded bytes, and builds the download menu
 * shown for it from two entries owned by the instance, choosing by TotalResult.
 */
namespace SollaTro.Core.Dto.AppSupport
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using SollaTro.Core.Dto.Content.Ai;
    using SollaTro.Core.Enums.Ai;
    using System.Collections.ObjectModel;

    public class AttachmentDto: ObservableObject
    {
        public string Id { get; set; }

        public string Base64Encode { get; set; }

        public byte[] ImageDecode { get; set; } = null;

        public int TotalResult { get; set; }

        /// <summary>
        /// GetMenuContext indexes this list, so index 0 must stay DOWNLOAD and index 1
        /// DOWNLOAD_ALL; each entry's Name is filled in by its TypeContextMenu setter.
        /// </summary>
        public ObservableCollection<ImageResultContextMenuDto> _contextMenu = new ObservableCollection<ImageResultContextMenuDto>()
        {
            new ImageResultContextMenuDto() { TypeContextMenu = TypeAiResultContextMenuEnum.DOWNLOAD, Icon = "IconDownload" },
            new ImageResultContextMenuDto() { TypeContextMenu = TypeAiResultContextMenuEnum.DOWNLOAD_ALL, Icon = "IconDownload" }
        };

        public ObservableCollection<ImageResultContextMenuDto> GetMenuContext
        {
            get
            {
                // Each read builds a new list, but it holds the same entry objects, so IsEnabled
                // set here also shows through _contextMenu. A TotalResult of 0 or 1 yields only
                // "Download This"; 3 yields both entries.
                ObservableCollection<ImageResultContextMenuDto> returnList = new ObservableCollection<ImageResultContextMenuDto>();
                if (TotalResult <= 1)
                {
                    _contextMenu[0].IsEnabled = true;
                    returnList.Add(_contextMenu[0]);
                }
                else
                {
                    _contextMenu[0].IsEnabled = true;
                    _contextMenu[1].IsEnabled = true;
                    returnList.Add(_contextMenu[0]);
                    returnList.Add(_contextMenu[1]);
                }
                return returnList;
            }
        }
    }
}
