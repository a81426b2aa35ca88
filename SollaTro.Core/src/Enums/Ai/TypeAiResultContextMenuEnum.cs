/*
 * Two context menu actions, and DOWNLOAD_ALL carries a Display name attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace SollaTro.Core.Enums.Ai;

public enum TypeAiResultContextMenuEnum
{
    DOWNLOAD,
    [Display(Name = "DOWNLOAL_ALL")]
    DOWNLOAD_ALL,
}
