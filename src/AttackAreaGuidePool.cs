/*
 * When the editor checkbox is ticked, renames the pool object after its prefab plus "Pool", then
 * clears the checkbox.
 */
using UnityEngine;

public class AttackAreaGuidePool : GenericObjectPool<AttackAreaGuide>
{
    [SerializeField] private bool nameChangeAsAttackGuide;

    private void OnValidate()
    {
        if (nameChangeAsAttackGuide)
        {
            gameObject.name = poolingPrefab.name + "Pool";
            nameChangeAsAttackGuide = false;
        }
    }
}
