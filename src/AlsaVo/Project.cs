/*
 * Holds fixed project settings: the id that goes into Kinesis client names and S3 paths, and the
 * secret code that Kinesis uses as its partition key.
 */
using System.Text;
using UnityEngine;

namespace AlsaVo
{
    public static class Project
    {
        public const int projectId = 6;
        public const bool isUseLocalUser = true;

        public static class Key
        {
            internal const string project_id = "project_id";
            internal const string project_secret_code = "project_secret_code";
        }

        public const string projectSecretCode = "YOUR_PROJECT_SECRET_CODE";
        public const string adminSecretCode = "";
        
        private static byte[] projectSecretCodeByte;
        /// <summary>
        /// Encodes the code as UTF-8 on the first read and returns the same array on every read
        /// after that.
        /// </summary>
        public static byte[] ProjectSecretCodeByte
        {
            get
            {
                if (projectSecretCodeByte == null)
                {
                    projectSecretCodeByte = Encoding.UTF8.GetBytes(projectSecretCode);
                }

                return projectSecretCodeByte;
            }
        }
    }
}
