/*
 * Holds one generated image's bytes, its position and the total count in its batch, and offers a
 * download menu whose size depends on TotalResult. The menu entries belong to each instance.
 */
namespace SollaTro.Core.Dto.Content.Ai;

using CommunityToolkit.Mvvm.ComponentModel;
using SollaTro.Core.Entity.Ai;
using SollaTro.Core.Enums.Ai;
using System;
using System.Collections.ObjectModel;

public class ImageResultDto : ObservableObject
{
    public byte[] ImageResult { get; set; } = null;

    public int Index { get; set; } = 0;

    public int TotalResult { get; set; } = 0;

    /// <summary>
    /// GetMenuContext relies on this order: DOWNLOAD at index 0 and DOWNLOAD_ALL at index 1.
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
            ObservableCollection<ImageResultContextMenuDto> returnList = new ObservableCollection<ImageResultContextMenuDto>();
            // TotalResult defaults to 0, so an image whose count was never set offers only
            // "Download This". With a count of 4 it also offers "Download All". The returned list
            // is new on each read but shares the entry objects.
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
