/*
 * Spawns parao enemies and owns their presentation. On game start it moves to 50% across and 80%
 * up the target camera's view, 10 units deep, and shows the boss images. Each MakeParao plays the
 * first two animation helpers and takes pooled enemy 11. It initializes that enemy for the current
 * stage, places it and adds it to the spawn manager's enemy list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParaoMaker : MonoBehaviour
{
    [SerializeField]
    private AnimationHelper[] animationHelpers;

    private List<IngameParao> paraos;

    [SerializeField]
    private GameObject[] bossImgs;

    private void Start() {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, arg0 => {
            transform.position = CameraController.Instance.targetCamera.ViewportToWorldPoint(new Vector3(.5f, .8f, 10));
            SetActiveStoneImg(true);
        }));
    }

    public void SetActiveStoneImg(bool isActive) {
        for(int i = 0; i < bossImgs.Length; i++) {
            bossImgs[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// Ignores indices beyond the array and helpers already playing; the helper's object is hidden
    /// again when its animation finishes.
    /// </summary>
    public void PlayAnimationByIndex(int index) {
        if(index >= animationHelpers.Length) {
            return;
        }
        if(animationHelpers[index].IsPlaying) {
            return;
        }
        animationHelpers[index].gameObject.SetActive(true);
        animationHelpers[index].PlayAnimationByIndex(0, () => { animationHelpers[index].gameObject.SetActive(false); });
    }

    public void MakeParao() {
        MakeParao(MonsterSpawnManager.Instance.GetRandomPosInArea());
    }

    public void MakeParao(Vector3 pos) {
        PlayAnimationByIndex(0);
        PlayAnimationByIndex(1);

        var para = NewObjectPoolManager.Instance.GetEnemyByIndex(11) as IngameParao;
        para.Init(MonsterSpawnManager.Instance.CurrentStageIndex);

        para.transform.position = pos;

        MonsterSpawnManager.Instance.ingameEnemies.Add(para);
    }
}
