/*
 * Holds one news item with its HTML body, image, link and audit fields. Deleted is a plain flag,
 * while the two display flags are nullable.
 */
namespace SollaTro.Core.Entity.RentalNews;

public class NewsEntity
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? DescriptionInHtml { get; set; }
    public string? ImgUrl { get; set; }
    public string? URL { get; set; }
    public string? URL_TEXT { get; set; }
    public string? TITLE_SHORT { get; set; }
    /// <summary>
    /// Both flags are nullable bools, so null ("not set") can be told apart from an explicit false.
    /// </summary>
    public bool? IsShowOnTop { get; set; }
    public bool? IsImportant { get; set; }
    public bool Deleted { get; set; }
    public DateTime CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public DateTime LastModifiedAt { get; set; }
    public string LastModifiedBy { get; set; }
}
