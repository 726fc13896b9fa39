/*
 * Holds login form input, with labels from LoginViewModelRes. Validation requires Login and
 * Password, Password renders as a password field, and RememberMe is optional.
 */
using Consumer.Resources.Mobile.Comanda;
using System.ComponentModel.DataAnnotations;

namespace CALVONO.Consumer.Mobile.Areas.Comanda.Models
{
    public class LoginViewModel
    {
        [Required]
        [Display(Name = nameof(LoginViewModelRes.Login), ResourceType = typeof(LoginViewModelRes))]
        public string Login { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = nameof(LoginViewModelRes.Password), ResourceType = typeof(LoginViewModelRes))]
        public string Password { get; set; }

        /// <summary>
        /// It has no Required attribute, so an absent value leaves the default false.
        /// </summary>
        [Display(Name = nameof(LoginViewModelRes.RememberMe), ResourceType = typeof(LoginViewModelRes))]
        public bool RememberMe { get; set; }
    }
}
