// Server replacement for AWS for Unity's Kinesis client (Amazon.Kinesis, Amazon.Kinesis.Model):
// PutRecordAsync keeps the record's bytes per stream name (KinesisStandIn.Records) and answers an
// increasing sequence number on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Kinesis.Model;
using Amazon.Runtime;

namespace Amazon.Kinesis.Model
{
    public class PutRecordRequest : AmazonWebServiceRequest
    {
        public MemoryStream Data { get; set; }

        public string PartitionKey { get; set; }

        public string StreamName { get; set; }
    }

    public class PutRecordResponse : AmazonWebServiceResponse
    {
        public string SequenceNumber { get; set; }
    }
}

namespace Amazon.Kinesis
{
    /// <summary>
    /// What the stand-in stream received, for the host and tests.
    /// </summary>
    public static class KinesisStandIn
    {
        /// <summary>
        /// Stream name -> the bytes of each record put into it, in order.
        /// </summary>
        public static readonly Dictionary<string, List<byte[]>> Records = new Dictionary<string, List<byte[]>>();

        private static long sequence;

        internal static string Put(string streamName, byte[] data)
        {
            List<byte[]> records;
            if (!Records.TryGetValue(streamName, out records))
            {
                records = new List<byte[]>();
                Records[streamName] = records;
            }
            records.Add(data);
            sequence++;
            return sequence.ToString("D20");
        }
    }

    public interface IAmazonKinesis
    {
        void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null);
    }

    public class AmazonKinesisClient : IAmazonKinesis
    {
        public AmazonKinesisClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        /// <summary>
        /// Sends the bytes of Data from its current position to its end, as the SDK does. They are
        /// read at the call; the callback runs on a later frame.
        /// </summary>
        public void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback, AsyncOptions options = null)
        {
            PutRecordResponse response = null;
            Exception exception = null;
            try
            {
                if (request == null || request.Data == null)
                {
                    throw new ArgumentException("PutRecordRequest.Data is required");
                }
                if (string.IsNullOrEmpty(request.StreamName))
                {
                    throw new ArgumentException("PutRecordRequest.StreamName is required");
                }
                if (string.IsNullOrEmpty(request.PartitionKey))
                {
                    throw new ArgumentException("PutRecordRequest.PartitionKey is required");
                }
                var remaining = new MemoryStream();
                request.Data.CopyTo(remaining);
                string sequenceNumber = KinesisStandIn.Put(request.StreamName, remaining.ToArray());
                response = new PutRecordResponse { SequenceNumber = sequenceNumber };
            }
            catch (Exception e)
            {
                exception = e;
            }

            AwsStandInRunner.Later(() =>
            {
                if (callback != null)
                {
                    callback(new AmazonServiceResult<PutRecordRequest, PutRecordResponse>(request, response, exception, null));
                }
            });
        }
    }
}
