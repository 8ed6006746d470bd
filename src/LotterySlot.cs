/*
 * Drives one lottery card: the card face, the sprites of the item it reveals, and which highlight
 * panel is shown. Each slot registers itself with LotteryManager on Start, using its sibling
 * index. It also listens for the reward-picked event, so that every slot showing the winning item
 * lights up with the reward panel. OpenSlot sets the item, the highlight state and the sprites,
 * and ResetSlot reverses all of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotterySlot : MonoBehaviour {
    public int index;
    public Image lotteryBackImg;
    public Image lotteryTopImg;
    public Image[] itemImgs;
    public DataItem slotItemData;

    [SerializeField]
    private GameObject rewardCheckPanel;
    [SerializeField]
    private GameObject restCheckPanel;

    public Color defaultBackColor = Color.white;
    public Color rewardBackColor = Color.white;
    public Color restBackColor = Color.white;

    private bool isOpend;

    private void Start () {
        EventManager.Instance.AddListener (ConstValue.EventLotteryRewardPicked, 
            new EventData (gameObject, 
                (poster) => {
                    // Any open slot whose item equals the poster's item gets highlighted,
                    // including the poster itself.
                    LotterySlot selected = poster.GetComponent<LotterySlot> ();
                    if (selected == null)
                        return;
                    if (slotItemData == null)
                        return;
                    if (selected.slotItemData.Equals (slotItemData))
                        UpdateSlotState (1);
                }));
        // The sibling index also selects the opened card sprite, so opendLotterySprites needs an
        // entry for every slot position.
        InitSlot (transform.GetSiblingIndex ());
    }

    /// <summary>
    /// Setting this also swaps the card-top sprite between the opened and unopened images.
    /// </summary>
    public bool IsOpend {
        get => isOpend;
        set {
            isOpend = value;
            lotteryTopImg.sprite = isOpend ? LotteryManager.Instance.opendLotterySprites[index] : LotteryManager.Instance.unopendLotterySprite;
        }
    }

    public void InitSlot (int index) {
        this.index = index;
        ResetSlot ();
        LotteryManager.Instance.AddLotterySlot (this);
    }

    public void ResetSlot () {
        IsOpend = false;
        slotItemData = null;
        UpdateSlotState (0);
    }

    /// <summary>
    /// colorIndex selects the highlight: 0 for none, 1 for reward, 2 for the other slots. Sprites
    /// passed in are applied after the item's own sprites and replace them.
    /// </summary>
    public void OpenSlot (DataItem itemData, int colorIndex = 0, Sprite[] sprites = null) {
        slotItemData = itemData;
        UpdateSlotState (colorIndex);
        UpdateItemImages ();
        IsOpend = true;
        if (sprites != null) {
            for (int i = 0; i < itemImgs.Length; i++) {
                if (i < sprites.Length) {
                    itemImgs[i].sprite = sprites[i];
                    itemImgs[i].gameObject.SetActive (true);
                } else {
                    itemImgs[i].gameObject.SetActive (false);
                }
            }
        }
    }

    /// <summary>
    /// Values other than 0, 1 and 2 leave both panels as they are.
    /// </summary>
    private void UpdateSlotState (int stateIndex) {
        switch (stateIndex) {
            default:
                break;
            case 0:
                restCheckPanel.SetActive (false);
                rewardCheckPanel.SetActive (false);
                break;
            case 1:
                restCheckPanel.SetActive (false);
                rewardCheckPanel.SetActive (true);
                break;
            case 2:
                restCheckPanel.SetActive (true);
                rewardCheckPanel.SetActive (false);
                break;
        }
    }

    /// <summary>
    /// Shows one image per item sprite and hides the image slots beyond the sprite count.
    /// </summary>
    public void UpdateItemImages () {
        for (int i = 0; i < itemImgs.Length; i++) {
            if (i < slotItemData.ItemSprites.Length) {
                itemImgs[i].sprite = slotItemData.ItemSprites[i];
                itemImgs[i].gameObject.SetActive (true);
            } else {
                itemImgs[i].gameObject.SetActive (false);
            }
        }
    }
}
