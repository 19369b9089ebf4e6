/*
 * Immutable result of issuing tokens: the signed access token, its UTC expiry and the refresh
 * token.
 */
using System;


namespace PrileRex.App_Code.Auth
{


    public record JwtPair(string AccessToken, DateTime ExpiresAt, string RefreshToken);

}
