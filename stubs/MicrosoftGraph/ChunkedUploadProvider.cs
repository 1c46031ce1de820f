// Stands in for Microsoft.Graph's v1 ChunkedUploadProvider: the file is sent to the upload
// session's URL in byte ranges, and the last range's reply is the uploaded item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public class UploadChunkRequest
    {
        public string RequestUrl { get; private set; }
        public long RangeBegin { get; private set; }
        public long RangeEnd { get; private set; }
        public long TotalSessionLength { get; private set; }
        public int RangeLength { get { return (int)(RangeEnd - RangeBegin + 1); } }

        public UploadChunkRequest(string requestUrl, long rangeBegin, long rangeEnd, long totalSessionLength)
        {
            RequestUrl = requestUrl;
            RangeBegin = rangeBegin;
            RangeEnd = rangeEnd;
            TotalSessionLength = totalSessionLength;
        }
    }

    /// <summary>
    /// In Microsoft.Graph this result also carries the UploadSession returned with a 202 reply.
    /// Here a 202 gives an empty result, so only the finished item can be read.
    /// </summary>
    public class UploadChunkResult
    {
        public DriveItem ItemResponse { get; set; }
        public bool UploadSucceeded { get { return ItemResponse != null; } }
    }

    public class ChunkedUploadProvider
    {
        private readonly UploadSession session;
        private readonly GraphServiceClient client;
        private readonly Stream uploadStream;
        private readonly int maxChunkSize;

        public ChunkedUploadProvider(UploadSession session, GraphServiceClient client, Stream uploadStream, int maxChunkSize = 5 * 1024 * 1024)
        {
            // Microsoft.Graph's provider also throws when maxChunkSize is not a multiple of 320
            // KiB. This stub checks only that the stream can be read and seeked.
            if (!uploadStream.CanRead || !uploadStream.CanSeek)
                throw new ArgumentException("The stream must be readable and seekable.", "uploadStream");
            this.session = session;
            this.client = client;
            this.uploadStream = uploadStream;
            this.maxChunkSize = maxChunkSize;
        }

        public IEnumerable<UploadChunkRequest> GetUploadChunkRequests()
        {
            long total = uploadStream.Length;
            for (long begin = 0; begin < total; begin += maxChunkSize)
            {
                long end = Math.Min(begin + maxChunkSize, total) - 1;
                yield return new UploadChunkRequest(session.UploadUrl, begin, end, total);
            }
        }

        public async Task<UploadChunkResult> GetChunkRequestResponseAsync(UploadChunkRequest request, byte[] readBuffer, ICollection<Exception> exceptionTrackingList)
        {
            try
            {
                uploadStream.Seek(request.RangeBegin, SeekOrigin.Begin);
                int read = 0;
                while (read < request.RangeLength)
                {
                    int n = await uploadStream.ReadAsync(readBuffer, read, request.RangeLength - read).ConfigureAwait(false);
                    if (n == 0) break;
                    read += n;
                }
                var content = new ByteArrayContent(readBuffer, 0, read);
                content.Headers.ContentRange = new ContentRangeHeaderValue(request.RangeBegin, request.RangeEnd, request.TotalSessionLength);
                // The upload URL is pre-authorised, so the request goes without the bearer token.
                using (var http = new HttpClient())
                using (HttpResponseMessage response = await http.PutAsync(request.RequestUrl, content).ConfigureAwait(false))
                {
                    string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        throw new ServiceException(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, json));
                    // 202 means more ranges are expected; 200/201 carries the finished item.
                    if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
                        return new UploadChunkResult();
                    return new UploadChunkResult { ItemResponse = GraphServiceClient.ReadJson<DriveItem>(json) };
                }
            }
            catch (Exception ex)
            {
                exceptionTrackingList.Add(ex);
                return new UploadChunkResult();
            }
        }
    }
}
