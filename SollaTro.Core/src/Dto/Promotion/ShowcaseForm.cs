/*
 * Defines two showcase submission forms that are validated by data-annotation attributes and by
 * the custom file attributes in SollaTro.Core.Attributes. Each setter stores its value and raises
 * a change notification without comparing it to the old value. Each constructor fills the
 * inherited ListObj with property names through nameof, so renames stay in step. The forms share
 * their first five fields and rules. They differ in the second upload and in the extra members on
 * the animation form.
 */
using SollaTro.Core.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace SollaTro.Core.Dto.Promotion
{
    /// <summary>
    /// Contribution entry: four text fields, a workspace screenshot, and a final render that must
    /// not match the screenshot.
    /// </summary>
    public class ShowcaseContributionForm : CouponVoucherBaseForm
    {
        private string _username;
        private string _brandName;
        private string _projectName;
        private string _projectBrief;
        private string _workspaceScreenshot;
        private string _finalRender;

        // --- Fields username ---
        [Required(ErrorMessage = "Please enter username")]
        [MinLength(3, ErrorMessage = "Your username is too short")]
        [MaxLength(20, ErrorMessage = "Username cannot exceed 20 characters")]
        [RegularExpression("^[a-zA-Z0-9]{3,20}$", ErrorMessage = "Username must be 3-20 characters and contain only letters and numbers")]
        public string Username
        {
            // The pattern alone already limits the username to 3 to 20 ASCII letters or digits.
            // MinLength and MaxLength give more specific messages. Example: "ab" fails MinLength
            // and the pattern; "ab_cd" fails only the pattern.
            get => _username;
            set { _username = value; OnPropertyChanged(nameof(Username)); }
        }

        [Required(ErrorMessage = "Please enter brand name")]
        public string BrandName
        {
            get => _brandName;
            set { _brandName = value; OnPropertyChanged(nameof(BrandName)); }
        }

        [Required(ErrorMessage = "Please enter project name")]
        public string ProjectName
        {
            get => _projectName;
            set { _projectName = value; OnPropertyChanged(nameof(ProjectName)); }
        }

        [Required(ErrorMessage = "Please enter project brief")]
        public string ProjectBrief
        {
            get => _projectBrief;
            set { _projectBrief = value; OnPropertyChanged(nameof(ProjectBrief)); }
        }

        /// <summary>
        /// Must be present, a file or link, and pass ImageFile(50); what the 50 measures is defined
        /// by that attribute.
        /// </summary>
        [Required(ErrorMessage = "Please select workspace screenshot file")]
        [FileOrUrl(ErrorMessage = "Please select a valid file or link")]
        [ImageFile(50)]
        public string WorkspaceScreenshot
        {
            get => _workspaceScreenshot;
            set { _workspaceScreenshot = value; OnPropertyChanged(nameof(WorkspaceScreenshot)); }
        }

        /// <summary>
        /// Any file or link not ending in a blocked extension, within MaxFileSize(100).
        /// NotDuplicateWith compares it with WorkspaceScreenshot, so the same file cannot serve as
        /// both.
        /// </summary>
        [Required(ErrorMessage = "Please select Final render file/link")]
        [FileOrUrl(ErrorMessage = "Please select a valid file or link")]
        [MaxFileSize(100)]
        [FileExtensionNotAllowed(".exe", ".txt", ".msi", ".docx", ".doc", ".xlsx", ".xls", ".html", ".htm", ".js")]
        [NotDuplicateWith(nameof(WorkspaceScreenshot), ErrorMessage = "Must not match the workspace screenshot")]
        public string FinalRender
        {
            get => _finalRender;
            set { _finalRender = value; OnPropertyChanged(nameof(FinalRender)); }
        }

        public ShowcaseContributionForm()
        {
            ListObj = new List<string>
            {
                nameof(Username),
                nameof(BrandName),
                nameof(ProjectName),
                nameof(ProjectBrief),
                nameof(WorkspaceScreenshot),
                nameof(FinalRender)
            };
        }
    }

    /// <summary>
    /// Animation entry: the same first five fields, but the second upload is a video file or link
    /// with MaxFileSize(200) instead of 100, plus a free VideoAnimationString.
    /// </summary>
    public class ShowcaseYourAnimationForm : CouponVoucherBaseForm
    {
        private string _username;
        private string _brandName;
        private string _projectName;
        private string _projectBrief;
        private string _workspaceScreenshot;
        private string _videoAnimationFile;
        private string _videoAnimationString;

        #region --- Fields ---
        /// <summary>
        /// Same username rules as the contribution form; change both together to keep the forms
        /// consistent.
        /// </summary>
        [Required(ErrorMessage = "Please enter username")]
        [MinLength(3, ErrorMessage = "Your username is too short")]
        [MaxLength(20, ErrorMessage = "Username cannot exceed 20 characters")]
        [RegularExpression("^[a-zA-Z0-9]{3,20}$", ErrorMessage = "Username must be 3-20 characters and contain only letters and numbers")]
        public string Username
        {
            get => _username;
            set { _username = value; OnPropertyChanged(nameof(Username)); }
        }

        [Required(ErrorMessage = "Please enter brand name")]
        public string BrandName
        {
            get => _brandName;
            set { _brandName = value; OnPropertyChanged(nameof(BrandName)); }
        }

        [Required(ErrorMessage = "Please enter project name")]
        public string ProjectName
        {
            get => _projectName;
            set { _projectName = value; OnPropertyChanged(nameof(ProjectName)); }
        }

        [Required(ErrorMessage = "Please enter project brief")]
        public string ProjectBrief
        {
            get => _projectBrief;
            set { _projectBrief = value; OnPropertyChanged(nameof(ProjectBrief)); }
        }

        [Required(ErrorMessage = "Please select workspace screenshot file")]
        [FileOrUrl(ErrorMessage = "Please select a valid file or link")]
        [ImageFile(50)]
        public string WorkspaceScreenshot
        {
            get => _workspaceScreenshot;
            set { _workspaceScreenshot = value; OnPropertyChanged(nameof(WorkspaceScreenshot)); }
        }

        /// <summary>
        /// Reuses the final render messages and blocked extension list, but with the larger size
        /// limit.
        /// </summary>
        [Required(ErrorMessage = "Please select Final render file/link")]
        [FileOrUrl(ErrorMessage = "Please select a valid file or link")]
        [MaxFileSize(200)]
        [FileExtensionNotAllowed(".exe", ".txt", ".msi", ".docx", ".doc", ".xlsx", ".xls", ".html", ".htm", ".js")]
        [NotDuplicateWith(nameof(WorkspaceScreenshot), ErrorMessage = "Must not match the workspace screenshot")]
        public string VideoAnimationFile
        {
            get => _videoAnimationFile;
            set { _videoAnimationFile = value; OnPropertyChanged(nameof(VideoAnimationFile)); }
        }

        /// <summary>
        /// Carries no validation attributes, although its name is listed in ListObj.
        /// </summary>
        public string VideoAnimationString
        {
            get => _videoAnimationString;
            set { _videoAnimationString = value; OnPropertyChanged(nameof(VideoAnimationString)); }
        }

        public ShowcaseYourAnimationForm()
        {
            ListObj = new List<string>
            {
                nameof(Username),
                nameof(BrandName),
                nameof(ProjectName),
                nameof(ProjectBrief),
                nameof(WorkspaceScreenshot),
                nameof(VideoAnimationFile),
                nameof(VideoAnimationString)
            };
        }

        /// <summary>
        /// Plain holders outside ListObj with no attributes; nothing in this class assigns them.
        /// </summary>
        public FileInfo WorkspaceScreenshotFileInfo { get; set; }
        public FileInfo VideoAnimationFileInfo { get; set; }
        #endregion
    }
}
