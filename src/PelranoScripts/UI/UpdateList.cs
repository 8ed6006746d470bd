/*
 * Fills a header text and a content text, along with their colors, from one UpdateData entry.
 */
namespace PelranoScripts.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UpdateList : MonoBehaviour
    {
        [SerializeField] private Text headerText;
        [SerializeField] private Text contentText;

        public void InitText(UpdateData data)
        {
            headerText.text = data.headerText;
            headerText.color = data.headerColor;
            contentText.text = data.contentText;
            contentText.color = data.contentColor;
        }
    }
}
