/*
 * Adjusts every response on its way back out: it removes two headers that reveal the server
 * technology and adds standard security headers.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaTo.SQLServer.Filters
{
    public class SecurityHeadersHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The headers are changed only after the inner handlers return, so responses produced
            // further in, including errors, pass through here too.
            var response = await base.SendAsync(request, cancellationToken);

            // Remover headers que revelam tecnologia
            response.Headers.Remove("Server");
            // Removing a header that is absent does nothing.
            response.Headers.Remove("X-Powered-By");

            // Adicionar headers de segurança
            response.Headers.TryAddWithoutValidation("X-Content-Type-Options", "nosniff");
            // TryAddWithoutValidation skips header format checks and returns false rather than
            // throwing when it cannot add a value.
            response.Headers.TryAddWithoutValidation("X-Frame-Options", "DENY");
            response.Headers.TryAddWithoutValidation("X-XSS-Protection", "1; mode=block");
            response.Headers.TryAddWithoutValidation("Referrer-Policy", "strict-origin-when-cross-origin");
            response.Headers.TryAddWithoutValidation("Cache-Control", "no-store");

            return response;
        }
    }
}
