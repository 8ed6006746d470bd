/*
 * A big bullet that drifts forward briefly after being fired. ShootTo runs the base shot first,
 * then starts a 1.5 s coroutine that moves the bullet along the shot direction at a speed that
 * decays from 2 toward 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MineBullet : BigBullet {

    protected override void Start () {
        base.Start();
    }

    protected virtual void MoveWhenJustShooted(Vector3 shootDir){
        // Unity cannot start a coroutine on an inactive object, so an inactive bullet skips the
        // drift.
        if (!gameObject.activeInHierarchy)
            return;
        StartCoroutine(IeMoveWhenJustShooted(shootDir));
        
    }
    IEnumerator IeMoveWhenJustShooted(Vector3 shootDir){
        float nowTime = 0;
        float maxTime = 1.5f;
        float currentSpeed = 2;
        while (nowTime < maxTime){
            transform.position += shootDir * currentSpeed * Time.deltaTime;
            // The lerp factor grows over the 1.5 s, so the speed falls faster toward the end.
            currentSpeed = Mathf.Lerp(currentSpeed, 0, nowTime/maxTime);
            nowTime += Time.deltaTime;
            yield return null;
        }
    }

    public override void ShootTo (Vector2 shootDir, Vector2 shootFrom){
        base.ShootTo(shootDir, shootFrom);
        MoveWhenJustShooted(shootDir);
    }
}
