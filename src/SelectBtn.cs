/*
 * A radio-style button. Every SelectBtn sharing theseBtnClickEventId listens on that id, and when
 * one posts its click, the poster shows its selected background and all others show their
 * unselected one. OnValidate renames the button and sets its label when isNeedResetName is ticked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectBtn : MonoBehaviour
{
    [Header("Check whether id is using by others")]
    [SerializeField] int theseBtnClickEventId = 100;

    [Header("Unselected : 0 / Selected : 1")]
    [SerializeField] GameObject[] backGroundObjs;
    [SerializeField] Text btnText;

    [SerializeField] string btnStr = string.Empty;
    [SerializeField] bool isNeedResetName;

    void OnValidate()
    {
        if (isNeedResetName)
        {
            if (btnText != null)
            {
                btnText.text = btnStr;
            }
            name = btnStr + "Btn";
            // Clearing the flag makes the rename run once each time the box is ticked.
            isNeedResetName = false;
        }
    }

    void Start()
    {
        EventManager.Instance.AddListener(theseBtnClickEventId, new EventData(gameObject, (poster) => {
            // Equals compares the posting button with this one, so only the clicked button
            // receives true.
            SetSelect(poster.Equals(this));
        }));

        btnText.text = btnStr;
    }

    void SetSelect(bool isSelected)
    {
        backGroundObjs[0].SetActive(!isSelected);
        backGroundObjs[1].SetActive(isSelected);
    }

    public void PostOnClickEvent()
    {
        EventManager.Instance.EventPost(theseBtnClickEventId, this);
    }
}
