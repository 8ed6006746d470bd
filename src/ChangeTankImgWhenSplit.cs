/*
 * When ListeningEvent fires, the tank and shadow sprites swap to the first entry of the tank
 * data's ItemSprites. The next enable after such a swap puts back the second entry and clears the
 * flag. Subclasses change only the triggering event.
 */
using UnityEngine;

public class ChangeTankImgWhenSplit : MonoBehaviour {
    [SerializeField]
    private SpriteRenderer tankSr;

    [SerializeField]
    private SpriteRenderer tankShadowSr;

    private bool isNeedInitSprite;

    protected void Start() {
        EventListenForChange();
    }

    protected virtual void EventListenForChange() {
        EventData eventData = new EventData(gameObject, (arg0) => {
            SetSprite(true);
        });

        EventManager.Instance.AddListener(ListeningEvent, eventData);
    }

    protected virtual int ListeningEvent => ConstValue.EventNeedSplit;

    protected virtual void OnEnable() {
        if(isNeedInitSprite) {
            SetSprite(false);
        }
    }

    private void SetSprite(bool isChanged) {
        isNeedInitSprite = isChanged;
        tankSr.sprite = TankManager.Instance.TankData.ItemSprites[isChanged ? 0 : 1];
        tankShadowSr.sprite = TankManager.Instance.TankData.ItemSprites[isChanged ? 0 : 1];
    }
}
