/*
 * Throws a detached tank part away with physics, then hands it back. PlaySplitAnim parents the
 * part under this object and spins and pushes the rigidbody randomly. One second later, if a round
 * is on and the tank is alive, it shows an explosion, unparents and re-enables the part and starts
 * its fade. The object destroys itself a frame after that.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SplitAnimation : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D rigid;

    public void PlaySplitAnim(SplitableTankParts splitableTankParts) {
        Transform targetTrs = splitableTankParts.transform;
        transform.position = targetTrs.position;

        targetTrs.SetParent(transform);

        rigid.angularDrag = .001f;
        rigid.AddTorque(Random.Range(500f, 800f));
        rigid.AddForce(Random.insideUnitCircle * Random.Range(100f, 200f));

        StartCoroutine(IeDestroy(() => {
            ShowEffect((int)EEffectType.BombExpload, targetTrs, .5f);
            targetTrs.SetParent(null);
            targetTrs.gameObject.SetActive(false);
            targetTrs.gameObject.SetActive(true);
            splitableTankParts.PlayFadeInOut(0, .5f, .5f);
        }));
    }

    private IEnumerator IeDestroy(UnityAction callback) {
        yield return new WaitForSeconds(1);
        if(TankManager.Instance.isOnGame && TankManager.Instance.IsTankAlive) {
            callback.Invoke();
        }
        yield return null;
        Destroy(gameObject);
    }

    /// <summary>
    /// A null transform falls back to this object's own.
    /// </summary>
    public virtual void ShowEffect(int index, Transform posTrs, float scale = 1f) {
        if(posTrs == null) {
            posTrs = transform;
        }

        var eff = NewObjectPoolManager.Instance.GetEffectByIndex(index);
        eff.SetSpriteIndex(0);
        eff.SetPosition(posTrs.transform.position);
        eff.SetScale(Vector3.one * scale);
        eff.LookAt(posTrs.up);
    }
}
