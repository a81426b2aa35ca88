/*
 * Form for the social ambassador promotion, built on CouponVoucherBaseForm. Its two inputs carry
 * data-annotation rules and raise a change notification on every assignment. The constructor sets
 * ListObj to their two property names.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SollaTro.Core.Attributes;
using SollaTro.Core.Dto.Rental;
using SollaTro.Core.Entity.Rental;
using SollaTro.Core.Extensions;

namespace SollaTro.Core.Dto.Promotion
{
    public class SocialAmbassadorForm : CouponVoucherBaseForm
    {
        private string _username;
        private string _socialMediaLink;

        /// <summary>
        /// The regular expression by itself already limits the value to 3–20 letters or digits.
        /// Required, MinLength and MaxLength only add their own separate error messages, and
        /// Required covers null, which the regex lets through.
        /// </summary>
        [Required(ErrorMessage = "Please enter username")]
        [MinLength(3, ErrorMessage = "Your username is too short")]
        [MaxLength(20, ErrorMessage = "Username cannot exceed 20 characters")]
        [RegularExpression("^[a-zA-Z0-9]{3,20}$", ErrorMessage = "Username must be 3-20 characters and contain only letters and numbers")]
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        /// <summary>
        /// The link must be present and must pass the UrlValidation attribute.
        /// </summary>
        [Required(ErrorMessage = "Please enter social media link")]
        [UrlValidation]
        public string SocialMediaLink
        {
            get => _socialMediaLink;
            set
            {
                _socialMediaLink = value;
                OnPropertyChanged(nameof(SocialMediaLink));
            }
        }

        public SocialAmbassadorForm()
        {
            ListObj = new List<string> { nameof(Username), nameof(SocialMediaLink) };
        }
    }
}
