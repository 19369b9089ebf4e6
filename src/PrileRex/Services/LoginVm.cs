/*
 * JSON and form shapes for authentication: LoginVm holds typed credentials, LoginRequest and
 * RefreshRequest are request bodies posted by AuthClientService, and AuthResponse is the token
 * payload read back from login and refresh.
 */
namespace PrileRex.Services
{
    public class LoginVm
    {
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
    }

    public class LoginRequest
    {
        /// <summary>
        /// Lowercase and underscore names are kept as written, so they set the JSON field names the
        /// server receives.
        /// </summary>
        public string vat_number { get; set; } = "";
        public string taxerId { get; set; } = "";
        public string egsId { get; set; } = "";
        public string certId { get; set; } = "";
        public string otp { get; set; } = "";
        public string deviceId { get; set; } = "";
        public string email { get; set; } = "";
    }

    public class AuthResponse
    {
        public string AccessToken { get; set; } = "";
        public string RefreshToken { get; set; } = "";
        public DateTime AccessTokenExpiresAt { get; set; }
    }

    public class RefreshRequest
    {
        public string RefreshToken { get; set; } = "";
        public string DeviceId { get; set; } = "";
    }
}
