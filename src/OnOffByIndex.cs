/*
 * Shows one trail at a time: SetIndex always stores the index, and if it is in range activates
 * only that trail and clears its old points.
 */
using UnityEngine;

public class OnOffByIndex : MonoBehaviour {
    public int index = 0;

    [SerializeField]
    private TrailRenderer[] trails;

    public void SetIndex(int index) {
        this.index = index;
        if(trails != null && index >= 0 && trails.Length > index) {
            for(int i = 0; i < trails.Length; i++) {
                trails[i].gameObject.SetActive(i == index);
                if(i == index) {
                    trails[i].Clear();
                }
            }
        }
    }
}
