// Stand-in for the unserved NuGet package Microsoft.AspNet.WebApi.Extensions.Compression.Server
// (System.Net.Http.Extensions.Compression.Core part): gzip and deflate compressors over System.IO.Compression.
using System.IO;
using System.IO.Compression;
using System.Net.Http.Extensions.Compression.Core.Interfaces;

namespace System.Net.Http.Extensions.Compression.Core.Interfaces
{
    public interface ICompressor
    {
        string EncodingType { get; }
        Stream CreateCompressionStream(Stream output);
    }
}

namespace System.Net.Http.Extensions.Compression.Core.Compressors
{
    public class GZipCompressor : ICompressor
    {
        public string EncodingType => "gzip";
        public Stream CreateCompressionStream(Stream output) => new GZipStream(output, CompressionMode.Compress, true);
    }

    public class DeflateCompressor : ICompressor
    {
        public string EncodingType => "deflate";
        public Stream CreateCompressionStream(Stream output) => new DeflateStream(output, CompressionMode.Compress, true);
    }
}
