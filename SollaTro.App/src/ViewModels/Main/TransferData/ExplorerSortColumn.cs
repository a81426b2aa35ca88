/*
 * Lists the four columns the explorer view can sort by.
 */
namespace SollaTro.App.ViewModels.Main.TransferData;

public enum ExplorerSortColumn
{
    Name,
    Type,
    Date,
    Size,
}
