/*
 * Login form model and a keyless EF Core result shape for privilege rows.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace PrileRex.Models
{
    public class LoginViewModel
    {
        /// <summary>
        /// Both the attribute and the required keyword apply: model binding checks presence, and
        /// object initializers must set the property.
        /// </summary>
        [Required(ErrorMessage = "User name is required.")]
        public required string UserName { get; set; }

        [Required(ErrorMessage = "Password is required.")]
        [DataType(DataType.Password)]
        public required string Password { get; set; }
    }

    [Keyless]
    public class PrivilegeResult
    {
        public int id { get; set; }
        public int p_g_id { get; set; }
        public int priv_id { get; set; }
    }
}
