/*
 * Drives the tank's tire visuals. SetCurrentTireByTankData copies a tank's tire sprite onto every
 * tire renderer and the sprite mask, and moves each skid-mark maker to its matching position.
 * PlayMoveAnim and PlayIdleAnim switch animator states by name. In the editor, OnValidate fills
 * any unassigned reference from this object or its children.
 */
namespace PelranoScripts.Tank
{
    using UnityEngine;

    public class TireAnimationController : MonoBehaviour
    {
        public Sprite currentTireSprite;
        [SerializeField] private SkidMarkMaker[] skidMarkMakers;
        [SerializeField] private SpriteMask spriteMask;
        [SerializeField] private Animator anim;
        [SerializeField] private SpriteRenderer[] tireSrs;

        private const string idleAnim = "Idle";
        private const string moveAnim = "Move";

        private void OnValidate()
        {
            if (spriteMask == null)
            {
                spriteMask = GetComponent<SpriteMask>();
            }
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }
            if (tireSrs == null || tireSrs.Length == 0)
            {
                tireSrs = GetComponentsInChildren<SpriteRenderer>();
            }
            if (skidMarkMakers.Length == 0)
            {
                skidMarkMakers = GetComponentsInChildren<SkidMarkMaker>();
            }
        }

        public void SetCurrentTireByTankData(DataTankAsItem tankdata)
        {
            currentTireSprite = tankdata.tireSprite;
            for (int i = 0; i < tireSrs.Length; i++)
            {
                tireSrs[i].sprite = currentTireSprite;
            }
            spriteMask.sprite = currentTireSprite;
            for (int i = 0; i < skidMarkMakers.Length; i++)
            {
                // Indexed in step with skidMarkMakers. The tank data must therefore hold at least
                // as many skid-mark positions as there are makers, or this throws.
                skidMarkMakers[i].SetPosition(tankdata.skidMarkPositions[i]);
            }
        }

        public void PlayMoveAnim()
        {
            // Animator.Play takes a state name, so the animator controller needs states named Move
            // and Idle.
            anim.Play(moveAnim);
        }
        public void PlayIdleAnim()
        {
            anim.Play(idleAnim);
        }
    }
}
