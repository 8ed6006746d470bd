using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bullet that picks a random live enemy every 0.5s while it lacks one and steers toward it.
/// </summary>
public class GuidedBullet : BaseBullet
{
    // 감지 반경을 설정하기 위한 변수
    public float detectionRadius = 5f;
    // 타겟 레이어를 설정하기 위한 변수
    [SerializeField] private Transform detectedTargetTrs;
    [SerializeField] private LayerMask targetLayer;
    [SerializeField] private float rotationSpeed = 1f; // 몇 초에 회전할지 조절하는 속도

    SimulationEnemy[] enemies;

    WaitForSeconds waitForNextDetect = new WaitForSeconds(.5f);

    Transform DetectedTargetTrs { get => detectedTargetTrs; set => detectedTargetTrs = value; }
    bool IsHaveTarget => detectedTargetTrs != null && detectedTargetTrs.gameObject.activeInHierarchy;

    Quaternion rotateToTarget;


    public override void ShootTo(Vector2 shootDir, Vector2 shootFrom)
    {
        base.ShootTo(shootDir, shootFrom);
        if (!isBulletAlive()) return;
        DetectedTargetTrs = null;
        StartCoroutine(IeStartDetectEnemy());
    }

    bool IsSimulation => TankManager.Instance && TankManager.Instance.IsSimulation;
    int monsterCount => MonsterSpawnManager.Instance ? MonsterSpawnManager.Instance.ingameEnemies.Count : 0;

    private IEnumerator IeStartDetectEnemy()
    {
        if (IsSimulation)
        {
            // The simulation enemy list is cached once it is found; with no SimulationEnemy in the
            // scene the bullet flies on without a target.
            if (enemies == null || enemies.Length == 0)
            {
                enemies = FindObjectsOfType<SimulationEnemy>();
            }
            if (enemies.Length > 0)
            {
                DetectedTargetTrs = enemies[Random.Range(0, enemies.Length)].transform;
            }
        }

        //적 감지 & 타겟 들어온 거 확인하기
        while (isBulletAlive())
        {
            // A target counts as lost when it is destroyed or inactive, so pooled enemies that get
            // disabled are replaced at the next check.
            if (!IsHaveTarget && monsterCount > 0)
            {
                int randomIndex = Random.Range(0, MonsterSpawnManager.Instance.ingameEnemies.Count);
                DetectedTargetTrs = MonsterSpawnManager.Instance.ingameEnemies[randomIndex].transform;
            }

            yield return waitForNextDetect;
        }
    }

    protected override IEnumerator IeMoveTo(Vector3 moveTo)
    {
        //moveTo은 현재 방향을 의미함
        //target이 없으면 현재 방향으로 이동
        //Target이 있으면 현재 방향에서 타겟방향으로 서서히 이동하기

        Vector3 dir = moveTo;

        while (isBulletAlive())
        {
            if (!IsHaveTarget)
            {
                // Without a target the bullet keeps flying along its own up axis.
                dir = transform.up;
                transform.position += dir * data.moveSpeed * Time.deltaTime * extraSpeed;
            }
            else
            {
                Vector3 nextDir = (DetectedTargetTrs.position - transform.position).normalized;
                // Lerping with deltaTime*rotationSpeed turns gradually. At 60fps with speed 1,
                // each frame moves the heading about 1.7% toward the target.
                dir = Vector3.Lerp(dir, nextDir, Time.deltaTime * rotationSpeed);
                transform.up = dir;
                transform.position += dir * data.moveSpeed * Time.deltaTime * extraSpeed;
            }
            yield return null;
        }
        // Reached only once the bullet is no longer alive; it then returns through the out-of-time
        // path.
        PushBullet(EBulletState.OutOfTime);
    }

    protected override void ActionWhenOutOfTime()
    {
        linkedIngameBullet.ShowEffect(
            (int)EEffectType.BombExpload, 
            linkedItem.GetItemData().promotionLevelCheckSimulation, 
            transform, 
            0.5f);
    }


}
