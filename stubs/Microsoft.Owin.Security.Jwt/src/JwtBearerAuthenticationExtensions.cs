// Stand-in for Microsoft.Owin.Security.Jwt (not served by NuGet here): registers bearer-token
// middleware whose tokens are read and checked by System.IdentityModel.Tokens.Jwt.
using System;
using Microsoft.Owin.Security.Jwt;
using Microsoft.Owin.Security.OAuth;

namespace Owin
{
    public static class JwtBearerAuthenticationExtensions
    {
        public static IAppBuilder UseJwtBearerAuthentication(this IAppBuilder app, JwtBearerAuthenticationOptions options)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            // The real extension also forwards a Provider and Realm; this stub passes only these
            // four values.
            return app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions
            {
                AuthenticationType = options.AuthenticationType,
                AuthenticationMode = options.AuthenticationMode,
                Description = options.Description,
                AccessTokenFormat = new JwtTokenFormat(options.TokenValidationParameters)
            });
        }
    }
}
