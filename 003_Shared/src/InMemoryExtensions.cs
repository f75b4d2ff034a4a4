using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace Shared
{
    /// <summary>
    /// Serves the same JSON text for any subpath. Only GetFileInfo and the read stream are
    /// implemented.
    /// </summary>
    internal sealed class InMemoryFileProvider(string json) : IFileProvider
    {
        sealed class FileInfo(string json) : IFileInfo
        {
            public Stream CreateReadStream()
            {
                var memoryStream = new MemoryStream();

                // leaveOpen keeps the MemoryStream usable after the writer is disposed, which
                // flushes it. UTF8Encoding(false) writes no byte-order mark.
                using (var streamWriter = new StreamWriter(memoryStream, new UTF8Encoding(false), bufferSize: 512, leaveOpen: true))
                {
                    streamWriter.Write(json);
                }

                // Rewinds to the start. Without this, the reader would begin at the end and see no
                // content.
                memoryStream.Seek(0, SeekOrigin.Begin);
                return memoryStream;
            }

            /// <summary>
            /// Must be true, or AddJsonFile with optional: false reports the file as missing.
            /// </summary>
            public bool Exists => true;

            public bool IsDirectory => false;

            /// <summary>
            /// Length, Name and LastModified throw, so any caller that reads them fails.
            /// </summary>
            public long Length => throw new NotImplementedException();

            public string? PhysicalPath => null;

            public string Name => throw new NotImplementedException();

            public DateTimeOffset LastModified => throw new NotImplementedException();
        }

        public IFileInfo GetFileInfo(string subpath)
        {
            return new FileInfo(json);
        }

        IDirectoryContents IFileProvider.GetDirectoryContents(string subpath)
        {
            throw new NotImplementedException();
        }

        IChangeToken IFileProvider.Watch(string filter)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Helper methods that build configuration from string buffers
    /// </summary>
    /// <example>
    ///    var cfg = new ConfigurationBuilder()
    ///        .AddJson("{\"s1\":\"as is\", \"s2\":\"21\"}")
    ///        .AddJsonObject(new TestMe())
    ///        .Build();
    ///  
    ///    var x1 = cfg.GetValue("s1", "-");
    ///    var x2 = cfg.GetValue("s2", 0);
    ///    var o1  = cfg.GetValue("x:y:b", "no");
    ///    var o2 = cfg.GetValue("x:y:a", 0);
    /// </example>
    public static class InMemoryExtensions
    {
        /// <summary>
        /// Builds a configuration using Json text
        /// </summary>
        /// <param name="builder">Configuration builder</param>
        /// <param name="json">Json text</param>
        /// <returns>Builder. Use builder.Build() on it to create a configuration</returns>
        public static IConfigurationBuilder AddJson(this IConfigurationBuilder builder, string json)
        {
            // reloadOnChange must stay false because Watch throws. The provider ignores the
            // subpath, so "path" is never looked up.
            return builder.AddJsonFile(new InMemoryFileProvider(json), "path", optional: false, reloadOnChange: false);
        }

        /// <summary>
        /// Builds a configuration from object
        /// </summary>
        /// <param name="builder">Configuration builder</param>
        /// <param name="instance">Settings object</param>
        /// <returns>Builder. Use builder.Build() on it to create a configuration</returns>
        public static IConfigurationBuilder AddJsonObject<T>(this IConfigurationBuilder builder, T instance)
        {
            // Uses default JsonSerializer options, so configuration keys are the property names
            // exactly as declared.
            return builder.AddJson(JsonSerializer.Serialize(instance));
        }
    }
}
