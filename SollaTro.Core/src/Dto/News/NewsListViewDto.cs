/*
 * Holds one news item for list display: title, body, an optional link with its text, the publish
 * time, and flags for importance, pinning and whether there is a link.
 */
using System;

namespace SollaTro.Core.Dto.News
{
    public class NewsListViewDto
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string Url { get; set; }
        public string UrlText { get; set; }
        public DateTime PublishOn { get; set; }
        public bool IsImportant { get; set; }
        public bool IsOnTop { get; set; }
        /// <summary>
        /// Nothing here sets HaveLink from Url; the two are filled independently.
        /// </summary>
        public bool HaveLink { get; set; }
    }
}
