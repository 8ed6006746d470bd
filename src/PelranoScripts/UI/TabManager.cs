/*
 * A singleton that brings the clicked tab to the front. It listens for the tab-click event, moves
 * the shared panel backing under itself as the last child, then raises the clicked tab above it
 * and posts a click-other event. Once player data has loaded, it selects the All tab by posting
 * that same tab-click event.
 */
namespace PelranoScripts.UI
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Linq;

    public class TabManager : MonoBehaviour
    {
        private static TabManager instance;
        public List<NewTabBtn> tabTransforms;
        public Transform panelBackTrs;
        public NewTabBtn currentClickedTab;
        public static TabManager Instance { get { return instance; } }

        private void Awake()
        {
            // A second instance destroys its own game object at once, leaving the first one as
            // Instance.
            if (instance)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                instance = this;
            }
        }
        private void OnValidate()
        {
            if (tabTransforms.Count == 0)
            {
                tabTransforms = GetComponentsInChildren<NewTabBtn>().ToList();
            }
        }
        private System.Collections.IEnumerator Start()
        {
            EventManager.Instance.AddListener(ConstValue.EventTabClick, new EventData(gameObject, (poster) => {

                NewTabBtn tab = poster.GetComponent<NewTabBtn>();
                int i = tab.tabIndex;
                // Order matters: the backing becomes the last child first, then the tab does. The
                // clicked tab therefore draws above the backing, and the other tabs stay beneath
                // it.
                panelBackTrs.SetParent(transform);
                panelBackTrs.SetAsLastSibling();
                // Uses tabIndex as an index into tabTransforms, so each tab's tabIndex must equal
                // its position in that list.
                tabTransforms[i].transform.SetAsLastSibling();
                currentClickedTab = tab;
                EventManager.Instance.EventPost(ConstValue.EventClickOther);
                return;
            }));

            yield return new WaitUntil(() => PlayerDataSaveManager.Instance.IsLoadAll);
            yield return null;
            SelectTabByEquipType(ItemType.All);
        }

        public void SelectTabByEquipType(ItemType type)
        {
            // Find returns null when no tab has that filter type, and null is then posted as the
            // poster.
            NewTabBtn selectedTab = tabTransforms.Find(tab => tab.filterType.Equals(type));
            EventManager.Instance.EventPost(ConstValue.EventTabClick, selectedTab);
        }
    }
}
