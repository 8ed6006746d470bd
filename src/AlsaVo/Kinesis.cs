using System;
using System.IO;
using UnityEngine;
using Amazon;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.Kinesis;
using Amazon.Kinesis.Model;


namespace AlsaVo
{
    /// <summary>
    /// Sends JSON event logs to a Kinesis stream using Cognito identity pool credentials. The
    /// credentials and the client are each created on first use and then reused.
    /// </summary>
    public static class Kinesis
    {
        // Constants for targeting a correct Cognito Identity Pool, Kinesis Stream, and set the Constant for the NodeSDK
        private static readonly string region = RegionEndpoint.APNortheast2.SystemName; // Warning! Update with your Cognito Identity Pool's Region

        private const string IdentityPoolID = "YOUR_IDENTITY_POOL_ID"; // Warning! Update with your Cognito Identity Pool's ID
        private const string streamName = "YOUR_KINESIS_STREAM_NAME"; // Warning! Update with your Kinesis Stream's name

        // Private vars for storing our client and credentials once they are initialized
        private static IAmazonKinesis _kinesisClient;
        private static AWSCredentials _credentials;

        /// <summary>
        /// Looked up from the system name again on every access.
        /// </summary>
        private static RegionEndpoint Region
        {
            get { return RegionEndpoint.GetBySystemName(region); }
        }

        /// <summary>
        /// After init, provides credentials and stores them in mCredentials
        /// After being set once, this will have the cached credentials to use.
        /// </summary>
        private static AWSCredentials Credentials
        {
            get
            {
                if (_credentials == null)
                    _credentials = new CognitoAWSCredentials(IdentityPoolID, Region);

                return _credentials;
            }
        }

        /// <summary>
        /// After init, provides a KinesisClient
        /// After being set once, this will have the cached credentials to use.
        /// </summary>
        private static IAmazonKinesis Client
        {
            get
            {
                if (_kinesisClient == null)
                    _kinesisClient = new AmazonKinesisClient(Credentials, Region);

                return _kinesisClient;
            }
        }

        private const string clientString = "UnityClinet";

        /// <summary>
        /// With projectId 6 this yields "UnityClinet6".
        /// </summary>
        public static string GetName
        {
            get
            {
                return clientString + Project.projectId;
            }
        }
        public static string GetNowIsoString()
        {
            // The "o" format gives round-trip ISO 8601 with a trailing Z for UTC.
            return DateTime.UtcNow.ToString("o");
        }



        /// <summary>
        /// Serialized with JsonUtility, so only these public fields reach the record, under these
        /// names.
        /// </summary>
        [Serializable]
        public class LogBase
        {
            public string name;
            public string tag;
            public string log_string;
            public string language;
            public string time;
            public int code;
            public int local_user_id;
            public string google_play_game_uid;
            public string game_center_uid;
            /// <summary>
            /// JsonUtility writes the enum as its number, for example info as 30.
            /// </summary>
            public LogType level;
            public string client_version;

            /// <summary>
            /// Reads User.data and Init.LocalUserId, so both must be set up before any log is
            /// built.
            /// </summary>
            public LogBase(int code, string tag, string log, LogType level = global::AlsaVo.Kinesis.LogType.info)
            {
                language = Application.systemLanguage.ToString();
                name = GetName;
                time = GetNowIsoString();
                this.code = code;
                this.tag = tag;
                this.log_string = log;
                this.game_center_uid = User.data.game_center_uid;
                this.google_play_game_uid = User.data.google_play_game_uid;
                this.local_user_id = Init.LocalUserId;
                this.client_version = Application.version;

                this.level = level;
            }
        }



        /// <summary>
        /// These numeric values are what goes into the record.
        /// </summary>
        public enum LogType
        {
            trace = 10,
            debug = 20,
            info = 30,
            warn = 40,
            error = 50,
            fatal = 60
        }

        public static void PutLog(global::AlsaVo.Kinesis.LogBase log)
        {
            using (var mStream = new MemoryStream())
            using (var writer = new StreamWriter(mStream))
            {
                // name and time are stamped again at send time, so time marks the send, not the
                // construction.
                log.name = GetName;
                log.time = GetNowIsoString();
                writer.Write(JsonUtility.ToJson(log));
                writer.Flush();
                mStream.Position = 0;

                // Every record uses the same partition key, so all records from this client land
                // on the same shard. A failure is only logged, with no retry. The request gets a
                // copy of the bytes, as the using blocks dispose mStream before the send ends.
                Client.PutRecordAsync(new PutRecordRequest
                {
                    Data = new MemoryStream(mStream.ToArray()),
                    PartitionKey = Project.projectSecretCode,
                    StreamName = streamName,
                }, (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        Debug.Log(string.Format("Successfully put record with sequence number '{0}'.", responseObject.Response.SequenceNumber));
                    }
                    else
                    {
                        Debug.LogError(responseObject.Exception);
                    }
                });
            }
        }

        /// <summary>
        /// Sends the JSON unchanged, with no name or time stamping.
        /// </summary>
        public static void PutLog(string jsonLog)
        {
            using (var mStream = new MemoryStream())
            using (var writer = new StreamWriter(mStream))
            {
                Debug.Log(jsonLog);
                writer.Write(jsonLog);
                writer.Flush();
                mStream.Position = 0;

                // A copy of the bytes, as the using blocks dispose mStream before the send ends.
                Client.PutRecordAsync(new PutRecordRequest
                {
                    Data = new MemoryStream(mStream.ToArray()),
                    PartitionKey = Project.projectSecretCode,
                    StreamName = streamName,
                }, (responseObject) =>
                {
                    if (responseObject.Exception == null)
                    {
                        Debug.Log(string.Format("Successfully put record with sequence number '{0}'.", responseObject.Response.SequenceNumber));
                    }
                    else
                    {
                        Debug.LogError(responseObject.Exception);
                    }
                });
            }
        }
    }
}
