using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Shared
{
    /// <summary>
    /// Implements extentions to HttpContext type.
    /// This require reference to AspNet.Core Nuget package
    /// </summary>
    public static class HttpContextExtenders
    {
        /// <summary>
        /// Prefix of IPv4-mapped IPv6 addresses. Stripping it leaves the plain IPv4 text.
        /// </summary>
        private const string IPv6Prefix = "::ffff:";

        /// <summary>
        /// Extracts an end user IP address
        /// </summary>
        /// <param name="ctx">HTTP request context</param>
        /// <returns>IP address</returns>
        public static string GetRemoteIP(this HttpContext ctx)
        {
            ArgumentNullException.ThrowIfNull(ctx);

            // was it proxied?
            var ip = ctx.Request.Headers.TryGetValue("x-forwarded-for", out var forwardedFor) ?
                forwardedFor.ToString() : 
                ctx.Connection.RemoteIpAddress?.ToString() ?? "";

            // X-Forwarded-For may list several comma-separated hops, and only the first entry is
            // kept. If the header is absent and there is no connection address, the result is an
            // empty string.
            var comma = ip.IndexOf(',');
            if (comma >= 0)
                ip = ip.Substring(0, comma);

            // but we don't want a IPv6 address
            return ip.StartsWith(IPv6Prefix) ? ip.Substring(IPv6Prefix.Length) : ip;
        }

        /// <summary>
        /// Reads uploaded file to a byte buffer
        /// </summary>
        /// <param name="file">File upload stream</param>
        /// <returns>Buffer containing file exactly as uploaded</returns>
        public static async Task<byte[]> ReadEntireFile(this IFormFile file)
        {
            ArgumentNullException.ThrowIfNull(file);

            // The whole upload is buffered in memory. ToArray copies it out, so the result is
            // independent of the stream.
            using (var stmTarget = new MemoryStream())
            {
                await using (var remoteStream = file.OpenReadStream())
                {
                    await remoteStream.CopyToAsync(stmTarget);
                }

                return stmTarget.ToArray();
            }
        }
    }
}
