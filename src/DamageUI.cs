/*
 * A pooled label for damage numbers or messages. Init sets the text and places the rect, SetParent
 * and GetParent move it between parents, and Push returns it to its pool.
 */
using UnityEngine;

public class DamageUI : MonoBehaviour, IPoolableObj
{
    #region field
    [SerializeField] private UnityEngine.UI.Text damageText;
    [SerializeField] private RectTransform rect;
    /// <summary>
    /// Hides Component.transform; it is cached in Awake.
    /// </summary>
    private Transform transform;

    private DamageUIPool pool;
    #endregion

    void Awake()
    {
        transform = GetComponent<Transform>();
    }

    #region method
    public void Init(double damage, UnityEngine.Vector3 pos)
    {
        damageText.text = StringNumber.ToStringInt(damage, false);
        WorldToUI(pos);
    }

    public void Init(string msg, UnityEngine.Vector3 pos)
    {
        damageText.text = msg;
        WorldToUI(pos);
    }

    public void Push(float delay = 0)
    {
        // The delay is ignored; the label returns to its pool at once.
        pool.Push(this);
    }

    public void SetPool(Component pool)
    {
        // Becomes null if the component is not a DamageUIPool.
        this.pool = (pool as DamageUIPool);
    }

    private void WorldToUI(UnityEngine.Vector3 worldPos)
    {
        // No conversion happens: the given position is copied to the rect as is.
        rect.position = worldPos;
    }

    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    public Transform GetParent()
    {
        return transform.parent;
    }
    #endregion
}
