/*
 * A horizontal, page-by-page carousel over a ScrollRect. Init lines up the SwiperList children
 * side by side and stores, for each one, the content x offset that puts it at the wrapper's
 * middle. Drag begin and end from the event system go to OnPointerDown and OnPointerUp, which pick
 * a target index from the nearest page plus a flick bonus. Go then eases the content to that page
 * in a coroutine. Init must run, either through initOnAwake or a direct call, before any drag or
 * Go, because it fills list and posArray.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AlsaVo
{
    [RequireComponent(typeof(ScrollRect))]
    public class SwiperWrapper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// 각 리스트 간 간격
        /// </summary>
        public float padding = 100f;

        /// <summary>
        /// 한번에 이동할 수 있는 최대 리스트 갯수
        /// </summary>
        public int maxMove = 8;

        /// <summary>
        /// 드래그 후 빠르게 옆으로 이동시키기 위한 민감도값. 높을수록 한번에 이동하기 쉬워짐
        /// </summary>
        float sensitive = 0.00005f;

        /// <summary>
        /// 이동 중인 리스트가 현 타겟 리스트 앞에 있을 때 줄어드는 크기
        /// </summary>
        public float listNormalSize = 0.85f;

        /// <summary>
        /// 이동 중인 리스트가 현 타겟 리스트 앞에 있을 때 줄어드는 알파값
        /// </summary>
        public float listNormalAlpha = 1f;

        public delegate void ChangeIndex();
        public event ChangeIndex OnChangeIndex;

        public delegate void ClickCurrentIndex();
        public event ClickCurrentIndex OnClickCurrentIndex;

        SwiperList[] list;
        public SwiperList[] List
        {
            get
            {
                return list;
            }
        }

        RectTransform wrap;
        Canvas canvas;
        ScrollRect scrollRect;

        public RectTransform content;
        float listWidth;
        float wrapWidth = 0f;
        /// <summary>
        /// Holds one content x value per list item, with the same indexing as list; the animation
        /// moves toward these values and GetClosedIndex compares against them.
        /// </summary>
        float[] posArray;

        public bool initOnAwake;

        void Awake()
        {
            if (initOnAwake)
                Init();
        }

        public int CurrentIndex { get { return currentIndex; } }

        public virtual void Init(int index = 0)
        {
            canvas = GetComponentInParent<Canvas>();
            scrollRect = GetComponent<ScrollRect>();
            wrap = GetComponent<RectTransform>();

            wrapWidth = Helper.GetRectWidth(GetComponentsInParent<RectTransform>(true), GetComponentInParent<CanvasScaler>());

            list = GetComponentsInChildren<SwiperList>();
            // Init needs at least one SwiperList child, because item 0 sets the width for all.
            listWidth = list[0].GetComponent<RectTransform>().sizeDelta.x;    //리스트들의 사이즈는 모두 동일해야 한다고 가정
            posArray = new float[list.Length];

            for (int i = 0; i < list.Length; i++)
            {
                Vector3 pos = list[i].GetComponent<RectTransform>().anchoredPosition;
                // Example: with listWidth 400 and padding 100, item 2 gets x = 800 + 200 + 200 =
                // 1200, its center. If wrapWidth is 1000, posArray[2] = -1200 + 500 = -700.
                float x = i * listWidth + i * padding + listWidth * 0.5f;
                pos.x = x;
                list[i].GetComponent<RectTransform>().anchoredPosition = pos;
                list[i].Init(listNormalSize);

                posArray[i] = -x + wrapWidth * 0.5f;
            }

            DirectGo(index);
        }

        void DirectGo(int index)
        {
            // On the first Init, currentIndex is still 0, so item 0 is the one deselected.
            list[currentIndex].SetSelect(false);
            var pos = content.anchoredPosition;
            pos.x = posArray[index];
            content.anchoredPosition = pos;
            currentIndex = index;
            list[currentIndex].SetSelect(true);
        }

        int currentIndex;
        public void OnPointerUp()
        {
            // A release that arrives while an animation runs is ignored. A drag start always stops
            // the animation first, through Clear.
            if (isGoing)
                return;

            // A positive drag distance means the finger moved left, which moves toward higher indices.
            var dragDistance = downX - Input.mousePosition.x;
            var time = Time.time - downTime;
            int move = 0;

            // Only a quick flick, under 0.16 s and more than 10 px, adds extra pages; a slow drag
            // just settles on the nearest page.
            if (time < 0.16f && Mathf.Abs(dragDistance) > 10f)
            {
                var v = dragDistance / time;
                int plus = 1;
                if (dragDistance < 0)
                    plus = -1;

                move = Mathf.Min((int)(v * sensitive * maxMove) + plus, maxMove);
            }

            var index = Mathf.Clamp(move + GetClosedIndex(), 0, list.Length - 1);

            Go(index);
        }

        public void OnPointerDown()
        {
            Clear();

            downX = Input.mousePosition.x;
            downTime = Time.time;
        }

        float downX;
        float downTime;

        /// <summary>
        /// Ties keep the lower index because the comparison is strict.
        /// </summary>
        int GetClosedIndex()
        {
            int index = 0;
            float nearestDistance = float.MaxValue;
            Vector2 pos = content.anchoredPosition;

            for (int i = 0; i < posArray.Length; i++)
            {
                float distance = Mathf.Abs(pos.x - posArray[i]);
                if (distance < nearestDistance)
                {
                    index = i;
                    nearestDistance = distance;
                }
            }

            return index;
        }

        public void Go(int index)
        {
            Clear();

            StartCoroutine(_Go(index));
        }

        bool isGoing;
        System.Collections.IEnumerator _Go(int index)
        {
            isGoing = true;

            list[currentIndex].SetSelect(false);
            currentIndex = index;
            list[currentIndex].SetSelect(true);

            Vector2 v = content.anchoredPosition;
            float target = posArray[index];
            // Half the starting distance. On the first frame the remaining distance is at least
            // this, so OnChangeIndex is raised then, at most once per move.
            float middle = Mathf.Abs(target - v.x) * 0.5f;
            bool isMiddleNotify = false;

            while (Mathf.Abs(target - v.x) > 2f)
            {
                if (isMiddleNotify == false && Mathf.Abs(target - v.x) >= middle)
                {
                    ChangedSelected();
                    isMiddleNotify = true;
                }

                // Moves a fixed fraction of the remaining gap each frame, so the motion slows as
                // it nears the target. The loop stops within 2 units, and then the content snaps
                // exactly.
                v.x = Mathf.Lerp(v.x, target, Time.deltaTime * 10f);
                content.anchoredPosition = v;
                yield return null;
            }

            isGoing = false;

            v.x = target;
            content.anchoredPosition = v;
        }

        public void ChangedSelected()
        {
            if (OnChangeIndex != null)
                OnChangeIndex();
        }

        public void ClickSelected()
        {
            if (OnClickCurrentIndex != null)
                OnClickCurrentIndex();
        }

        /// <summary>
        /// Stopping the coroutines leaves the content where it was. isGoing must be reset here
        /// because the end of _Go will no longer run.
        /// </summary>
        void Clear()
        {
            isGoing = false;
            StopAllCoroutines();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            OnPointerDown();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            OnPointerUp();
        }
    }
}
