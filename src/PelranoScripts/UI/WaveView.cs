/*
 * Shows the wave number as "WAVE : n" and fires the animator trigger for the wave-update
 * animation.
 */
namespace PelranoScripts.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class WaveView : MonoBehaviour
    {
        [SerializeField] private Text animWaveViewText;
        [SerializeField] private Animator anim;
        private const string waveFormat = "WAVE : {0}";
        private const string animationKey = "WaveUpdate";
        public void PlayWaveAnimation(float wave)
        {
            // N0 rounds to a whole number with group separators. In an en-US culture, 1234.6 shows
            // as 1,235.
            animWaveViewText.text = string.Format(waveFormat, wave.ToString("N0"));
            anim.SetTrigger(animationKey);
        }
    }
}
