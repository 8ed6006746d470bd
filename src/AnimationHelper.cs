/*
 * Plays frame-by-frame sprite animation on a SpriteRenderer from a set of sprite sequences chosen
 * by index. Enabling the object starts a coroutine that shows the current frame, waits
 * 1/framePerSec seconds and advances. The CurrentFrame setter wraps or clamps at the last frame,
 * and a one-shot callback fires after the last frame. PlayAnimationByIndex only switches the
 * sequence and frame that the running loop reads, and it relies on that loop already running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationHelper : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer targetSr;

    public bool isRepeat = true;

    [Space]
    public int currentSpriteDataIndex;

    public int currentFrame;
    /// <summary>
    /// Wraps past the end. With 5 sprites MaxFrame is 4, so setting 5 gives 0 when isRepeat is true
    /// and 4 when it is false, which leaves a non-repeating clip on its last sprite.
    /// </summary>
    int CurrentFrame
    {
        get
        {
            return currentFrame;
        }

        set
        {
            var max = MaxFrame;
            if (value > max)
            {
                value = isRepeat ? 0 : max;
            }   
            currentFrame = value;
        }
    }
    public int framePerSec = 12;

    [Space]
    public SpritesData[] spritesDatas;

    private UnityEngine.Events.UnityAction callback;

    WaitForSeconds waitForNextFrame;
    WaitUntil waitUntilNextAnim;

    public bool IsPlaying
    {
        get
        {
            return this.gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// Index of the last sprite in the current sequence, so it changes whenever
    /// currentSpriteDataIndex changes.
    /// </summary>
    int MaxFrame
    {
        get
        {
            return spritesDatas[currentSpriteDataIndex].sprites.Length - 1;
        }
    }

    private void OnValidate()
    {
        if (targetSr == null)
        {
            targetSr = GetComponent<SpriteRenderer>();
        }
    }

    private void Awake()
    {
        // Built once, so changing framePerSec later has no effect. For example, 12 gives 1/12,
        // about 0.083 s per frame.
        waitForNextFrame = new WaitForSeconds(1 / (float)framePerSec);
    }

    private void OnEnable()
    {
        DoAnimation();
    }

    private void OnDisable()
    {
        // Unity stops this object's coroutines on disable; resetting here makes the next OnEnable
        // start the sequence from its first frame.
        CurrentFrame = 0;
    }

    public void DoAnimation()
    {
        StartCoroutine(IeDoAnimtaion());
    }

    /// <summary>
    /// Starts no coroutine. Passing no callback clears any pending one, because the field is
    /// overwritten with null.
    /// </summary>
    public void PlayAnimationByIndex(int index, UnityEngine.Events.UnityAction callback = null)
    {
        currentSpriteDataIndex = index;
        CurrentFrame = 0;
        this.callback = callback;
    }

    public void PlayAnimationIndexThenPlayNextIndex(int index, int nextIndex, UnityEngine.Events.UnityAction callback = null)
    {
        StartCoroutine(IePlayAnimationIndexThenPlayNextIndex(index, nextIndex, callback));
    }

    private IEnumerator IePlayAnimationIndexThenPlayNextIndex(int index, int nextIndex, UnityEngine.Events.UnityAction callback = null)
    {
        if (waitUntilNextAnim == null)
        {
            // Cached, but the lambda re-reads CurrentFrame and MaxFrame every frame, so it tracks
            // whichever sequence is playing. With 6 sprites it resumes at frame 4, the
            // second-to-last.
            waitUntilNextAnim = new WaitUntil(() => CurrentFrame == MaxFrame - 1);
        }
        
        PlayAnimationByIndex(index);

        yield return waitUntilNextAnim;

        if (callback != null)
        {
            callback();
        }

        PlayAnimationByIndex(nextIndex);
    }

    private IEnumerator IeDoAnimtaion()
    {
        CurrentFrame = 0;

        while (this.gameObject.activeInHierarchy)
        {

            targetSr.sprite = spritesDatas[currentSpriteDataIndex].sprites[CurrentFrame];

            yield return waitForNextFrame;

            // The callback runs after the last frame has been on screen for one frame interval. It
            // is then cleared so it fires once, and the loop keeps going.
            if (callback != null && CurrentFrame == MaxFrame)
            {
                callback();
                callback = null;
            }

            //+1
            CurrentFrame++;
        }
        
    }

    public Color color 
    {
        get 
        {
            return targetSr.color;
        }

        set 
        {
            targetSr.color = value;
        } 
    }
}
