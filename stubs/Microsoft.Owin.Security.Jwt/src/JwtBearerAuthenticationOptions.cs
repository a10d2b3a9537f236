// Stand-in for Microsoft.Owin.Security.Jwt (not served by NuGet here): the options the project's
// WebAPIController sets for JWT bearer authentication.
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.Owin.Security.Jwt
{
    public class JwtBearerAuthenticationOptions : AuthenticationOptions
    {
        public JwtBearerAuthenticationOptions() : base("Bearer")
        {
        }

        /// <summary>Rules a bearer token must meet (issuer, audience, signing key, lifetime).</summary>
        public TokenValidationParameters TokenValidationParameters { get; set; }
    }
}
