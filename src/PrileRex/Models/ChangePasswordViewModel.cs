/*
 * Change-password form model validated by data annotations, with Arabic error and display text.
 */
using System.ComponentModel.DataAnnotations;

namespace PrileRex.Models
{
    public class ChangePasswordViewModel
    {
        [Required(ErrorMessage = "كلمة المرور الحالية مطلوبة")]
        [DataType(DataType.Password)]
        [Display(Name = "كلمة المرور الحالية")]
        public string CurrentPassword { get; set; }

        /// <summary>
        /// Accepts between 5 and 100 characters.
        /// </summary>
        [Required(ErrorMessage = "كلمة المرور الجديدة مطلوبة")]
        [StringLength(100, ErrorMessage = "يجب أن تكون كلمة المرور 5 أحرف على الأقل", MinimumLength = 5)]
        [DataType(DataType.Password)]
        [Display(Name = "كلمة المرور الجديدة")]
        public string NewPassword { get; set; }

        /// <summary>
        /// Not marked Required, but Compare fails unless it equals NewPassword, so a missing
        /// confirmation is rejected whenever a new password is given.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = "تأكيد كلمة المرور")]
        [Compare("NewPassword", ErrorMessage = "كلمتا المرور غير متطابقتين")]
        public string ConfirmPassword { get; set; }
    }
}
