// Stand-in for the unserved NuGet package Microsoft.AspNet.WebApi.Extensions.Compression.Server:
// a DelegatingHandler that compresses a response with the first compressor the request's Accept-Encoding accepts.
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Extensions.Compression.Core.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.AspNet.WebApi.Extensions.Compression.Server
{
    public class ServerCompressionHandler : DelegatingHandler
    {
        private readonly ICompressor[] compressors;

        public ServerCompressionHandler(params ICompressor[] compressors)
        {
            this.compressors = compressors;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            if (response.Content == null || response.Content.Headers.ContentEncoding.Any())
                return response;

            ICompressor compressor = request.Headers.AcceptEncoding
                .Where(e => e.Quality != 0)
                .Select(e => compressors.FirstOrDefault(c => c.EncodingType == e.Value.ToLowerInvariant()))
                .FirstOrDefault(c => c != null);
            if (compressor == null)
                return response;

            // This stub compresses a body of any size. The package's handler leaves bodies below
            // its content-size threshold uncompressed.
            byte[] body = await response.Content.ReadAsByteArrayAsync();
            MemoryStream compressed = new MemoryStream();
            using (Stream stream = compressor.CreateCompressionStream(compressed))
                stream.Write(body, 0, body.Length);

            ByteArrayContent content = new ByteArrayContent(compressed.ToArray());
            foreach (var header in response.Content.Headers.Where(h => h.Key != "Content-Length"))
                content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            content.Headers.ContentEncoding.Add(compressor.EncodingType);
            response.Content = content;
            return response;
        }
    }
}
