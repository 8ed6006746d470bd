/*
 * Queues form POSTs so that only one runs at a time, signs each one with a salted SHA-256 hash,
 * and separately fetches static JSON files from S3. Post adds a RequestModel to requestList and
 * calls CheckProcess, which starts Process for the front entry. Process calls Init to add the
 * signed fields, sends the request, hands the Response to the callback, and then calls
 * CheckProcess again for the next entry. A network error shows a confirm dialog and resends the
 * same model. Any other error sets a static flag that halts the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace AlsaVo
{
    public class Request : MonoBehaviour
    {
        public static class Key
        {
            internal const string language = "language";
            internal const string client_version = "client_version";
            internal const string admin_secret_code = "admin_secret_code";
            internal const string device_id = "device_id";

            internal const string hmac = "hmac";
            internal const string timestamp = "timestamp";
        }

        public static class Const
        {
            internal const string salt = "YOUR_REQUEST_SALT";
            internal const string staticData = "staticData";
            internal const string urlDivide = "/";
            internal const string json = ".json";
            internal const string not_connected_network = "not_connected_network";

            internal const string cloudFrontBaseUrl = "https://cdn.example";
            internal const string s3BaseUrl = "https://s3.ap-northeast-2.amazonaws.com/example-bucket";
            public const string alsavoBaseUrl = "https://game.example";
        }


        private static Request instance;

        /// <summary>
        /// Reuses a Request that is already in the scene; if there is none, it creates one on a new
        /// GameObject named RequestHelper.
        /// </summary>
        public static Request Instance
        {
            get
            {
                if (!instance)
                {
                    instance = (Request)FindObjectOfType(typeof(Request));
                    if (!instance)
                    {
                        instance = new GameObject() { name = "RequestHelper" }.AddComponent(typeof(Request)) as Request;
                    }
                }

                return instance;
            }
        }


        /// <summary>
        /// Shared across all instances. Each RequestModel takes the current value as its count, so
        /// the first model gets 0.
        /// </summary>
        private static int requestCount = 0;

        private sealed class RequestModel
        {
            public readonly string url;
            public readonly int count;
            public readonly UnityAction<Response> callback;
            private string hmac;
            public readonly Dictionary<string, string> data;

            private bool isInit = false;

            /// <summary>
            /// The guard stops a retried model from being signed twice, because a second Add of the
            /// same key would throw. Init also throws if the caller's data already holds timestamp,
            /// language, client_version or hmac.
            /// </summary>
            public void Init()
            {
                if (isInit)
                {
                    return;
                }
                isInit = true;
                StringBuilder sb = new StringBuilder(200);
                data.Add(Key.timestamp, GetTimestamp());
                data.Add(Key.language, User.language);
                data.Add(Key.client_version, Application.version);

                // The hash input is each key followed by its value, in the dictionary's
                // enumeration order. hmac is added only after hashing, so it is not part of its
                // own input.
                foreach (var item in data)
                {
                    sb.Append(item.Key);
                    sb.Append(item.Value);
                }

                hmac = SHA256Hash(sb.ToString(), true);

                data.Add(Key.hmac, hmac);
            }

            public RequestModel(string url, Dictionary<string, string> data, UnityAction<Response> callback)
            {
                this.url = url;
                this.count = requestCount++;
                if (data == null)
                {
                    this.data = new Dictionary<string, string>();
                }
                else
                {
                    // The caller's dictionary is stored by reference, so Init adds the signed
                    // fields to that same object.
                    this.data = data;
                }
                this.callback = callback;
            }
        }


        /// <summary>
        /// UTC, formatted to whole seconds with a space between the date and the time.
        /// </summary>
        public static string GetTimestamp()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Returns 64 lowercase hex characters. With isSalt set, the salt is appended to the input
        /// before hashing.
        /// </summary>
        public static string SHA256Hash(string data, bool isSalt = false)
        {
            if (isSalt)
            {
                data += Const.salt;
            }
            using (var sha256 = new SHA256Managed())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(data));
                var stringBuilder = new StringBuilder();
                foreach (var t in hash)
                    stringBuilder.AppendFormat("{0:x2}", t);
                return stringBuilder.ToString();
            }
        }

        public static int RequestCount { get { return requestCount; } }

        private bool isRequestProcessing = false;
        /// <summary>
        /// The setter is public, so a caller can set or clear the busy flag that CheckProcess
        /// checks.
        /// </summary>
        public bool IsRequestProcessing { get { return isRequestProcessing; } set { isRequestProcessing = value; } }

        private List<RequestModel> requestList = new List<RequestModel>();



        /// <summary>
        /// Builds base/staticData/projectId/name/version.json; for example, name "items" and
        /// version 3 give .../staticData/6/items/3.json. This fetch bypasses the POST queue and the
        /// error flag, and its Response is not parsed as JsonBase.
        /// </summary>
        public void GetS3(string name, int version, UnityAction<Response> callback = null)
        {
            StringBuilder sb = new StringBuilder(80);
            sb.Append(Const.s3BaseUrl);
            sb.Append(Const.urlDivide);
            sb.Append(Const.staticData);
            sb.Append(Const.urlDivide);
            sb.Append(Project.projectId);
            sb.Append(Const.urlDivide);
            sb.Append(name);
            sb.Append(Const.urlDivide);
            sb.Append(version);
            sb.Append(Const.json);

            StartCoroutine(_GetS3(sb.ToString(), callback));
            Debug.Log(sb.ToString());
        }


        IEnumerator _GetS3(string path, UnityAction<Response> callback)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(path))
            {
                yield return www.SendWebRequest();

                var response = new Response(www, false);
                callback?.Invoke(response);
            }
        }



        /// <summary>
        /// Builds the same path with an extra index segment, for example .../items/3/0.json for
        /// index 0.
        /// </summary>
        public void GetS3_Seperate(string name, int version, int index, UnityAction<Response> callback = null)
        {
            StringBuilder sb = new StringBuilder(50);
            sb.Append(Const.s3BaseUrl);
            sb.Append(Const.urlDivide);
            sb.Append(Const.staticData);
            sb.Append(Const.urlDivide);
            sb.Append(Project.projectId);
            sb.Append(Const.urlDivide);
            sb.Append(name);
            sb.Append(Const.urlDivide);
            sb.Append(version);
            sb.Append(Const.urlDivide);
            sb.Append(index);
            sb.Append(Const.json);

            StartCoroutine(_GetS3(sb.ToString(), callback));
            Debug.Log(sb.ToString());
        }

        public void Post(string url, Dictionary<string, string> data = null, UnityAction<Response> callback = null)
        {
            // Drops every queued request for ConstValue.SaveUrl before adding the new one. At most
            // one save therefore waits in the queue, and dropped requests never get their
            // callback. A save that is already running is no longer in the list.
            for (int i = requestList.Count - 1; i >= 0; i--)
            {
                if (requestList[i].url.Equals(ConstValue.SaveUrl))
                {
                    requestList.Remove(requestList[i]);
                }
            }
            requestList.Add(new RequestModel(url, data, callback));
            CheckProcess();
        }

        public void Post(string url, UnityAction<Response> callback)
        {
            for (int i = requestList.Count - 1; i >= 0; i--)
            {
                if (requestList[i].url.Equals(ConstValue.SaveUrl))
                {
                    requestList.Remove(requestList[i]);
                }
            }
            requestList.Add(new RequestModel(url, null, callback));
            CheckProcess();
        }

        /// <summary>
        /// StartCoroutine runs Process up to its first yield before returning. The busy flag is
        /// therefore already set when the entry is removed, unless the error flag made Process stop
        /// at once.
        /// </summary>
        void CheckProcess()
        {
            if (isRequestProcessing)
            {
                return;
            }

            if (requestList.Count > 0)
            {
                StartCoroutine(Process(requestList[0]));
                requestList.RemoveAt(0);
            }
        }

        void LogRequestStart(RequestModel requestModel)
        {
        }

        /// <summary>
        /// Static and never cleared here. Once it is set, the failing request leaves
        /// isRequestProcessing true, so CheckProcess starts nothing more and later Posts only pile
        /// up in the list.
        /// </summary>
        private static bool isError = false;

        IEnumerator Process(RequestModel requestModel)
        {
            if (isError)
            {
                yield break;
            }
            isRequestProcessing = true;
            requestModel.Init();
            LogRequestStart(requestModel);

            using (UnityWebRequest www = UnityWebRequest.Post(requestModel.url, requestModel.data))
            {
                yield return www.SendWebRequest();

                var response = new Response(www);
                // The callback runs before the error handling, so it also sees failures. A network
                // retry calls it again with the new response.
                requestModel.callback?.Invoke(response);


                if (response.error != null)
                {
                    if (response.error.type == Error.Type.NetworkError)
                    {
                        bool isConfirm = false;
                        Confirm.Instance.Show("NOTICE", "서버 연결에 실패했습니다.\nWi-Fi/LTE/3G등의 네트워크 확인 후\n다시 시도해 주세요.", (bool confirm) =>
                        {
                            isConfirm = true;
                        }, false);

                        // isRequestProcessing stays true while the dialog is open and during the
                        // resend, so queued requests keep waiting. The resend skips signing
                        // because Init has already run on this model.
                        yield return new WaitUntil(() => isConfirm);
                        Debug.Log("--- retry due to network error");
                        StartCoroutine(Process(requestModel));
                        yield break;
                    }
                    else
                    {
                        // Outside play mode the error flag is not latched, and the queue moves on
                        // to the next request.
                        if (Application.isPlaying)
                        {
                            isError = true;
                            yield break;
                        }
                    }
                }
            }

            isRequestProcessing = false;
            CheckProcess();
        }
    }
}
