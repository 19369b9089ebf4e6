/*
 * Calls the remote auth API under ZatcaService.base_url to log in, refresh and log out, and keeps
 * the returned tokens in session through SessionHelper. Login and refresh both send a device id
 * from DeviceHelper for the current HttpContext and, on success, go through SaveTokens, which
 * writes the access token, refresh token and expiry keys. Logout clears those same three keys. A
 * failed status or empty body returns false and leaves the session unchanged.
 */
using Microsoft.AspNetCore.Http;
using PrileRex.App_Code.Auth;
using PrileRex.Services;
using System.Net.Http.Json;

namespace PrileRex.Services
{
    public class AuthClientService
    {
        private readonly HttpClient _http;

        public AuthClientService(HttpClient http)
        {
            _http = http;
        }

        public async Task<bool> LoginAsync(LoginRequest model)
        {
            var url = $"{ZatcaService.base_url}/api/auth/login";
            var deviceId = DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
            // Overwrites any device id the caller set, so the server always sees the one tied to
            // this browser session.
            model.deviceId = deviceId;
            var response = await _http.PostAsJsonAsync(url, model);
            if (!response.IsSuccessStatusCode)
                return false;

            var tokens = await response.Content.ReadFromJsonAsync<AuthResponse>();
            if (tokens == null) 
                return false;

            SaveTokens(tokens);
            return true;
        }

        public async Task<bool> RefreshAsync()
        {
            var refreshToken = SessionHelper.GetSessionValue("refresh_token");
            var deviceId = DeviceHelper.GetOrCreateDeviceId(SessionHelper._httpContextAccessor.HttpContext);
            // The device id is fetched before this check, so it may be created even when no
            // refresh is attempted.
            if (string.IsNullOrWhiteSpace(refreshToken))
                return false;
            var url = $"{ZatcaService.base_url}/api/auth/refresh";

            var response = await _http.PostAsJsonAsync(url, new RefreshRequest
            {
                RefreshToken = refreshToken,
                DeviceId = deviceId
            });

            if (!response.IsSuccessStatusCode)
                return false;

            var tokens = await response.Content.ReadFromJsonAsync<AuthResponse>();
            if (tokens == null) 
                return false;

            SaveTokens(tokens);
            return true;
        }

        public async Task LogoutAsync()
        {
            var refreshToken = SessionHelper.GetSessionValue("refresh_token");
            var url = $"{ZatcaService.base_url}/api/auth/logout";
            // The logout response is not checked, so local tokens are cleared whether or not the
            // server call succeeds.
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                await _http.PostAsJsonAsync(url, new { RefreshToken = refreshToken });
            }
            SessionHelper.SetSessionValue("access_token", null);
            SessionHelper.SetSessionValue("refresh_token", null);
            SessionHelper.SetSessionValue("access_token_expires_at", null);
        }

        private void SaveTokens(AuthResponse tokens)
        {
            SessionHelper.SetSessionValue("access_token", tokens.AccessToken);
            SessionHelper.SetSessionValue("refresh_token", tokens.RefreshToken);
            // The "O" round-trip format keeps full precision and offset, so the expiry can be
            // parsed back exactly.
            SessionHelper.SetSessionValue("access_token_expires_at", tokens.AccessTokenExpiresAt.ToString("O"));
        }


    }
}
