using UnityEngine;
using UnityEngine.Events;

namespace AlsaVo
{
    /// <summary>
    /// Static data kept on S3 as JSON (staticData/{project}/{name}/{version}.json). The asset sets
    /// which name and version; Load fetches the file and writes it over this object's fields.
    /// </summary>
    public abstract class StaticDataBase : ScriptableObject
    {
        [SerializeField] private string staticDataName;
        [SerializeField] private int version;

        /// <summary>
        /// The JSON text last loaded; null until a load succeeds.
        /// </summary>
        public string Json { get; private set; }

        /// <summary>
        /// The callback gets the response whether or not the load worked; on a failed request the
        /// fields and Json keep what they had.
        /// </summary>
        public void Load(UnityAction<Response> callback)
        {
            Request.Instance.GetS3(staticDataName, version, (res) =>
            {
                if (res.error == null && !string.IsNullOrEmpty(res.resultText) && res.resultText != Request.Const.not_connected_network)
                {
                    Json = res.resultText;
                    JsonUtility.FromJsonOverwrite(Json, this);
                }

                if (callback != null)
                {
                    callback(res);
                }
            });
        }
    }
}
