/*
 * Starts Init's loading pass as soon as this component's scene begins.
 */
using UnityEngine;

namespace AlsaVo
{
    public class Loading : MonoBehaviour
    {
        private void Start()
        {
            Init.Instance.Load();
        }
	}
}
