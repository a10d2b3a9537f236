// Stand-in for Microsoft.Owin.Security.Jwt (not served by NuGet here): turns a bearer token into an
// authentication ticket when JwtSecurityTokenHandler accepts it, and into nothing otherwise.
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.Owin.Security.Jwt
{
    internal class JwtTokenFormat : ISecureDataFormat<AuthenticationTicket>
    {
        private readonly TokenValidationParameters _validationParameters;

        public JwtTokenFormat(TokenValidationParameters validationParameters)
        {
            _validationParameters = validationParameters ?? new TokenValidationParameters();
        }

        public string Protect(AuthenticationTicket data)
        {
            throw new NotSupportedException("JWT bearer authentication only reads tokens.");
        }

        public AuthenticationTicket Unprotect(string protectedText)
        {
            // Empty or blank text gives null in this stub, unlike the library's JwtFormat, which
            // throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(protectedText))
                return null;

            var handler = new JwtSecurityTokenHandler();
            if (!handler.CanReadToken(protectedText))
                return null;

            try
            {
                ClaimsPrincipal principal = handler.ValidateToken(protectedText, _validationParameters, out SecurityToken validatedToken);
                var identity = principal.Identity as ClaimsIdentity;
                if (identity == null)
                    return null;

                var properties = new AuthenticationProperties();
                if (validatedToken.ValidFrom != DateTime.MinValue)
                    properties.IssuedUtc = validatedToken.ValidFrom;
                if (validatedToken.ValidTo != DateTime.MinValue)
                    properties.ExpiresUtc = validatedToken.ValidTo;

                return new AuthenticationTicket(identity, properties);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
