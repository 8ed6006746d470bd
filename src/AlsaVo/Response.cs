/*
 * Turns a finished UnityWebRequest into a Response holding the status code and either the body
 * text or an Error. For server calls the body has to parse as JsonBase with isError false. Error
 * classifies the failure, logs it and, in play mode, shows the CommonError dialog.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;

namespace AlsaVo
{
    /// <summary>
    /// On an HTTP or network failure resultText is not_connected_network and error says which
    /// failure it was; json stays null.
    /// </summary>
    public sealed class Response
    {
        public readonly Error error;
        public readonly long statusCode;

        public readonly string resultText;
        public readonly JsonBase json;

        /// <summary>
        /// With isJsonBase false, as for S3 files, any body from a request that did not fail is
        /// accepted as plain text.
        /// </summary>
        public Response(UnityWebRequest www, bool isJsonBase = true)
        {
            statusCode = www.responseCode;

            if (www.isHttpError || www.isNetworkError)
            {
                resultText = Request.Const.not_connected_network;
                error = new Error(www);
                return;
            }

            if (isJsonBase)
            {
                try
                {
                    // JsonUtility throws ArgumentException on malformed JSON, and that case is
                    // treated as an error below.
                    json = JsonUtility.FromJson<JsonBase>(www.downloadHandler.text);
                }
                catch (ArgumentException)
                {
                    json = null;
                }
                // isError defaults to true in JsonBase, so a body that does not set it to false
                // counts as failed, and resultText stays null.
                if (json != null && !json.isError)
                {
                    resultText = www.downloadHandler.text;
                }
                else
                {
                    // The request itself succeeded here, so Error falls through to UnknownError
                    // with the message "unknown".
                    error = new Error(www);
                }
            }
            else
            {
                resultText = www.downloadHandler.text;
            }
        }


        public override string ToString()
        {
            if (error != null)
            {
                return error.ToString();
            }

            return resultText;
        }
    }


    public sealed class Error
    {
        public enum Type
        {
            HttpError,
            NetworkError,
            ServerError,
            UnknownError
        }

        public readonly string message;
        public readonly Type type = Type.UnknownError;

        public Error(UnityWebRequest www)
        {
            Debug.Log(www.downloadHandler.text);
            if (www.isHttpError)
            {
                type = Type.HttpError;
                message = www.error;

                JsonBase json = null;
                try
                {
                    json = JsonUtility.FromJson<JsonBase>(www.downloadHandler.text);
                }
                catch (ArgumentException)
                {
                }
                // An HTTP error whose body parses as JsonBase is reported as a ServerError
                // carrying the server's message.
                if (json != null)
                {
                    type = Type.ServerError;
                    message = json.message;
                }
            }
            else if (www.isNetworkError)
            {
                type = Type.NetworkError;
                message = www.error;
            }
            else
            {
                type = Type.UnknownError;
                message = "unknown";
            }

            Debug.LogError("--- failed response");
            Debug.LogError(ToString());

            // Every Error built in play mode opens the dialog, including errors for network
            // failures that Request goes on to retry.
            if (Application.isPlaying)
            {
                CommonError.Instance.Show("ERROR", message);
            }
        }


        /// <summary>
        /// Produces text such as "[HttpError]" followed by the message.
        /// </summary>
        public override string ToString()
        {
            return "[" + type.ToString() + "]" + message;
        }
    }



    [Serializable]
    public class JsonBase
    {
        [HideInInspector] public string message;
        [HideInInspector] public string languageTag;
        [HideInInspector] public string languageId;
        [HideInInspector] public bool isError = true;
    }
}
