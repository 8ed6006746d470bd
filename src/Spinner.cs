/*
 * Spins a transform during rounds. Game start sets isSpinning and runs two coroutines: one ramps
 * speed from 0 to maxSpinSpeed, the other rotates every frame at the current speed. A normal or
 * forced end zeroes the speed, restores the starting rotation and clears isSpinning, which ends
 * the rotation loop on its next frame.
 */
using System.Collections;
using UnityEngine;

public class Spinner : MonoBehaviour {
    [SerializeField]
    private Transform spinTrs;

    [SerializeField]
    private float maxSpinSpeed = 1;

    private float currentSpinSpeed;

    private Vector3 firstRot = Vector3.zero;

    private bool isSpinning;

    /// <summary>
    /// Multiplies the speed, so 1 and −1 choose opposite directions and 0 stops rotation.
    /// </summary>
    [Range( -1, 1)]
    [SerializeField]
    private int spinDir = 1;

    private void Start() {
        firstRot = spinTrs.localRotation.eulerAngles;
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, arg0 => {
            isSpinning = true;
            StartSpin();
        }));

        EventData initData = new EventData(gameObject, arg0 => {
            InitSpin();
        });

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, initData);
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, initData);
    }

    private void InitSpin() {
        currentSpinSpeed = 0;
        spinTrs.localRotation = Quaternion.Euler(firstRot);
        isSpinning = false;
    }

    private void StartSpin() {
        StartCoroutine(IeSetSpeed());
        StartCoroutine(IeSpin());
    }

    private IEnumerator IeSetSpeed() {
        float nowTime = 0;
        float maxTime = 1;

        float refVal = 0;
        currentSpinSpeed = 0;
        // Eases for 1.5 s with a smoothTime of 0.9 s, then sets the exact maximum.
        while(nowTime < maxTime * 1.5f && isSpinning) {
            currentSpinSpeed = Mathf.SmoothDamp(currentSpinSpeed, maxSpinSpeed, ref refVal, maxTime * .9f);
            nowTime += Time.deltaTime;
            yield return null;
        }
        currentSpinSpeed = maxSpinSpeed;
    }

    private IEnumerator IeSpin() {
        while(isSpinning) {
            // Turns about the local z axis by speed × direction degrees per second; maxSpinSpeed
            // 90 with spinDir −1 gives −90 degrees each second.
            spinTrs.Rotate(Vector3.forward * Time.deltaTime * spinDir * currentSpinSpeed);
            yield return null;
        }
    }
}
