using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Alvavex.Doxisafe.Api
{
    /// <summary>
    /// Sends the inner content in chunks of bufferSize bytes and calls progress(sent, total)
    /// after each chunk. The inner content's headers (the multipart boundary among them) are
    /// carried over.
    /// </summary>
    public class ProgressableStreamContent : HttpContent
    {
        private readonly HttpContent content_;
        private readonly int bufferSize_;
        private readonly Action<long, long> progress_;

        public ProgressableStreamContent(HttpContent content, int bufferSize, Action<long, long> progress)
        {
            content_ = content;
            bufferSize_ = bufferSize;
            progress_ = progress;

            foreach (var header in content.Headers)
                Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        /// <summary>
        /// The inner content is read whole first, so a second send (a resend by the handler)
        /// starts again from the first byte.
        /// </summary>
        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            byte[] data = await content_.ReadAsByteArrayAsync().ConfigureAwait(false);
            for (int sent = 0; sent < data.Length;)
            {
                int count = Math.Min(bufferSize_, data.Length - sent);
                await stream.WriteAsync(data, sent, count).ConfigureAwait(false);
                sent += count;
                progress_?.Invoke(sent, data.Length);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            long? innerLength = content_.Headers.ContentLength;
            length = innerLength ?? 0;
            return innerLength.HasValue;
        }
    }
}
