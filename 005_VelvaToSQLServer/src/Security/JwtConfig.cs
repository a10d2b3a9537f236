/*
 * Reads the JWT issuer, audience and signing secret from environment variables, preferring the
 * machine-level value over the process value, and turns the Base64 secret into a symmetric signing
 * key. The values are read again on each access.
 */
using System;
using Microsoft.IdentityModel.Tokens;

namespace VelvaTo.SQLServer.Security
{
    public static class JwtConfig
    {
        public static string Issuer => Environment.GetEnvironmentVariable("SMART_JWT_ISSUER", EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable("SMART_JWT_ISSUER");
        public static string Audience => Environment.GetEnvironmentVariable("SMART_JWT_AUDIENCE", EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable("SMART_JWT_AUDIENCE");
        public static string Base64Secret => Environment.GetEnvironmentVariable("SMART_JWT_SECRET", EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable("SMART_JWT_SECRET");
        /// <summary>
        /// If neither variable is set, the null secret reaches Convert.FromBase64String, which
        /// throws; text that is not valid Base64 throws too.
        /// </summary>
        public static SymmetricSecurityKey GetSecurityKey()
        {
            var secretBytes = Convert.FromBase64String(Base64Secret);
            return new SymmetricSecurityKey(secretBytes);
        }
    }
}
