// Server replacement for AWS for Unity (namespace Amazon): configuration, regions and the Unity
// initializer, as the game calls them. Nothing here talks to AWS.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWWW,
            UnityWebRequest
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        private static readonly Dictionary<string, RegionEndpoint> endpoints = new Dictionary<string, RegionEndpoint>();

        public static readonly RegionEndpoint APNortheast2 = GetEndpoint("ap-northeast-2", "Asia Pacific (Seoul)");

        private RegionEndpoint(string systemName, string displayName)
        {
            SystemName = systemName;
            DisplayName = displayName;
        }

        public string SystemName { get; private set; }

        public string DisplayName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return GetEndpoint(systemName, "Unknown");
        }

        private static RegionEndpoint GetEndpoint(string systemName, string displayName)
        {
            RegionEndpoint endpoint;
            if (!endpoints.TryGetValue(systemName, out endpoint))
            {
                endpoint = new RegionEndpoint(systemName, displayName);
                endpoints[systemName] = endpoint;
            }
            return endpoint;
        }

        public override string ToString()
        {
            return DisplayName + " (" + SystemName + ")";
        }
    }

    public class UnityInitializer : MonoBehaviour
    {
        /// <summary>
        /// The object last passed to AttachToGameObject; nothing else is done with it.
        /// </summary>
        public static GameObject AttachedGameObject { get; private set; }

        public static void AttachToGameObject(GameObject gameObject)
        {
            AttachedGameObject = gameObject;
        }
    }

    /// <summary>
    /// Hidden helper that answers the AWS calls on a later frame.
    /// </summary>
    internal class AwsStandInRunner : MonoBehaviour
    {
        private static AwsStandInRunner runner;

        internal static void Later(System.Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("[AWS stand-in]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AwsStandInRunner>();
            }
            runner.StartCoroutine(NextFrame(action));
        }

        private static IEnumerator NextFrame(System.Action action)
        {
            yield return null;
            action();
        }
    }
}
