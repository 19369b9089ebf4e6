/*
 * Issues and checks login tokens. CreateTokensAsync signs an HMAC-SHA256 JWT from the static
 * settings at the end of the class and stores a new random refresh token in api_tokens.
 * ValidateRefreshTokenAsync finds that row by exact string and returns its user only while the
 * token is unrevoked and unexpired, and RevokeRefreshTokenAsync sets revoked_at. All three share
 * the dbcontext given to the constructor.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;


using Microsoft.IdentityModel.Tokens;

using PrileRex.Models_db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace PrileRex.App_Code.Auth
{

    public class TokenService
    {
        private readonly IConfiguration _cfg;
        private readonly dbcontext _db;
        public TokenService(IConfiguration cfg, dbcontext db)
        {
            _cfg = cfg; _db = db;
        }

        public async Task<JwtPair> CreateTokensAsync(user user, string UserAgent, string IpAddress)
        {
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key_jwt));
            var creds = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

            // now is read once, so iat, nbf, exp and the refresh row all share it; with the
            // defaults, a call at 10:00 UTC gives an access token valid until 10:30 and a refresh
            // token valid until 10:00 seven days later.
            var now = DateTime.UtcNow;
            var accessExp = now.AddMinutes(AccessTokenMinutes);
            var claims = new List<Claim>
{
                new(JwtRegisteredClaimNames.Sub, user.id.ToString()),
                new(JwtRegisteredClaimNames.UniqueName, user.username),
                new(ClaimTypes.NameIdentifier, user.id.ToString()),
                new(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                new(JwtRegisteredClaimNames.Iat,
                    EpochTime.GetIntDate(now).ToString())
            };

            var jwt = new JwtSecurityToken(issuer, audience, claims, now,
                                           accessExp, creds);

            string accessToken = new JwtSecurityTokenHandler().WriteToken(jwt);
            // 64 random bytes, base64-encoded into an 88-character string; this same string goes
            // to the caller and into token_hash.
            var refreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
            _db.api_tokens.Add(new api_token
            {
                user_id = user.id,
                token_hash = refreshToken,
                expires_at = now.AddDays(RefreshTokenDays),
                created_at = now,
                ip_address = IpAddress,
                user_agent = UserAgent
            });
            // Saved before returning, so the refresh token is already stored when the client first
            // presents it.
            await _db.SaveChangesAsync();

            return new JwtPair(accessToken, accessExp, refreshToken);
        }

        public async Task<(user user, api_token rt)> ValidateRefreshTokenAsync(string refreshToken)
        {
            var stored = await _db.api_tokens
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.token_hash == refreshToken);

            // Unknown, revoked and expired tokens all yield (null, null), so callers cannot tell
            // these cases apart.
            if (stored is null || stored.revoked_at is not null ||
                stored.expires_at < DateTime.UtcNow)
                return (null, null);

            // user can still be null when no users row has stored.user_id.
            var user = await _db.users.FirstOrDefaultAsync(u => u.id == stored.user_id);
            return (user, stored);
        }

        public async Task RevokeRefreshTokenAsync(string refreshToken)
        {
            var rt = await _db.api_tokens.FirstOrDefaultAsync(x => x.token_hash == refreshToken);
            if (rt != null)
            {
                rt.revoked_at = DateTime.UtcNow;
                await _db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Shared by every instance; the UTF-8 bytes of key_jwt form the HMAC key, and tokens
        /// verify only with the same key, issuer and audience.
        /// </summary>
        public static String key_jwt = "REPLACE_WITH_YOUR_BASE64_JWT_SIGNING_KEY_OF_AT_LEAST_64_BYTES";
        public static String issuer = "Mohaseb";
        public static String audience = "Mohaseb";
        public static double AccessTokenMinutes = 30;
        public static int RefreshTokenDays = 7;
    }

}
