/*
 * Spawns pooled walker enemies in two patterns: straight lines that enter from one screen edge
 * after a warning, and a spiral sent out from a random point near the middle of the screen. The
 * public Make methods store the stage index in a shared field and start a coroutine. Each
 * coroutine works out positions from camera viewport coordinates and calls MakeWalker, which
 * places, aims, initialises and registers every enemy. Because currentStageIndex is a single
 * field, starting a new wave also changes the stage index used by any wave still spawning. Start
 * must run before a line wave begins, because it builds the cached warning delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyPatternSpawner : MonoBehaviour
{
    Camera mainCamera;
    int currentStageIndex = 1;

    private void Start()
    {
        // Cached here because every edge and area position is converted from viewport to world
        // space through this camera.
        mainCamera = Camera.main;

        waitForWarningMark = new WaitForSeconds(waitForWarning);

        // Both game-end events stop every running wave coroutine on this component, so no enemies
        // spawn after play ends.
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(this.gameObject, (Component poster) =>
        {
            StopAllCoroutines();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(this.gameObject, (Component poster) =>
        {
            StopAllCoroutines();
        }));
    }

    /// <summary>
    /// Pivot of the current spiral wave, shared between tornado coroutines.
    /// </summary>
    Vector3 startPosForRotaion = Vector3.zero;

    /// <summary>
    /// World-space spacing between neighbours in a line; five enemies at 0.3 span 1.2 units.
    /// </summary>
    [SerializeField] float distanceBtwEnemy = 0.3f;
    [SerializeField] float delayBtwLine = 0.5f;
    /// <summary>
    /// Helper transform whose up vector gives each spiral enemy its heading and whose rotation is
    /// stepped between spawns.
    /// </summary>
    [SerializeField] Transform rotaionAnchorTrs;

    [SerializeField] ObjectPool warningMarkPool;
    private WaitForSeconds waitForWarningMark;
    /// <summary>
    /// Read only once, in Start, to build the cached waitForWarningMark.
    /// </summary>
    private float waitForWarning = 2f;

    /// <summary>
    /// Same as MakeWave, but picks the direction type from 0 to 3, because Random.Range with int
    /// bounds leaves out the upper bound.
    /// </summary>
    public void MakeRadomDirWave(int _currentStageIndex, int enemyAmountEachLine = 5, int amountOfLine = 5)
    {
        currentStageIndex = _currentStageIndex;
        StartCoroutine(IeMakeLineWave(amountOfLine, enemyAmountEachLine, Random.Range(0, 4)));
    }

    /// <summary>
    /// dirType 0 enters from the top moving down, 1 from the bottom moving up, 2 from the right
    /// moving left and 3 from the left moving right; any other value falls back to the top-edge
    /// settings in the helpers.
    /// </summary>
    public void MakeWave(int _currentStageIndex, int enemyAmountEachLine = 5, int amountOfLine = 5, int dirType = 0)
    {
        currentStageIndex = _currentStageIndex;
        StartCoroutine(IeMakeLineWave(amountOfLine, enemyAmountEachLine, dirType));
    }

    IEnumerator IeMakeLineWave(int AmountOfEnemyLine, int amountOfEnemyEachLine, int dirType)
    {
        // Built on each call, so it uses the value delayBtwLine has when the wave starts.
        WaitForSeconds waitForNextLine = new WaitForSeconds(delayBtwLine);

        // The edge point is picked once, so every line in this wave starts from the same spot and
        // the lines differ only in time.
        Vector3 startPos = GetRandomEdgePosVectorByIndex(dirType);
        Vector3 firstStartPos = startPos;
        
        Vector3 moveDir = GetMoveDirecionByIndex(dirType);
        Vector3 gap = GetGapBtwEnemyByIndex(dirType);

        // dirType is passed straight through as a WarningBackGroup.EViewDir, so the two share the
        // same numbering.
        NewInGameUIManager.Instance.warningBackGroup.ShowWarningBack((WarningBackGroup.EViewDir)dirType, 2.5f);

        // Points opposite to the movement for each dirType; a dirType outside 0 to 3 leaves it at
        // zero.
        Vector3 markDir = Vector3.zero;
        switch (dirType)
        {
            case 0:
                markDir = Vector3.up;
                break;
            
            case 1:
                markDir = Vector3.down;
                break;
            
            case 2:
                markDir = Vector3.right;
                break;

            case 3:
                markDir = Vector3.left;
                break;
        }


        MonsterSpawnManager.Instance.ShowWarningMark(startPos, markDir, Color.green);

        yield return waitForWarningMark;

        // Each pass spawns a whole line and then waits delayBtwLine; with the defaults, 5 lines of
        // 5 enemies arrive 0.5 s apart.
        for (int i = 0; i < AmountOfEnemyLine; i++)
        {
            // MakeLine receives startPos by value, so this reset is what puts every line on the
            // same starting point.
            startPos = firstStartPos;
            MakeLine(amountOfEnemyEachLine , startPos, moveDir, gap);
            yield return waitForNextLine;
        }
    }

    public void MakeTornadoWave(int _currentStageIndex, int enemyAmount = 20, int enemyAmounInCircle = 5, float delayEachEnemy = 0.5f)
    {
        currentStageIndex = _currentStageIndex;
        StartCoroutine(IeMakeTornadoWave(enemyAmount, enemyAmounInCircle, delayEachEnemy));
    }

    /// <summary>
    /// Spawns enemyAmount walkers one at a time, all at the same centre; each heads along the
    /// anchor's current up vector before the anchor turns.
    /// </summary>
    IEnumerator IeMakeTornadoWave(int enemyAmount = 20, int enemyAmounInCircle = 5, float delayEachEnemy = 0.5f)
    {
        WaitForSeconds waitForNextEnemy = new WaitForSeconds(delayEachEnemy);

        // Resetting the rotation makes the first enemy head straight up, wherever the previous
        // spiral left the anchor.
        rotaionAnchorTrs.localRotation = Quaternion.Euler(Vector3.zero);
       
        startPosForRotaion = GetRandomAreaPosVector();
        rotaionAnchorTrs.position = startPosForRotaion;

        for (int i = 0; i < enemyAmount; i++)
        {
            MakeWalker(startPosForRotaion, rotaionAnchorTrs.up);
            // Integer division: 5 per circle gives 72° steps, so 20 enemies make four full turns,
            // while 7 per circle gives 51°, not 51.43°; a value of 0 throws DivideByZeroException.
            rotaionAnchorTrs.Rotate(Vector3.forward * (360 / enemyAmounInCircle));
            
            yield return waitForNextEnemy;
        }
    }

    void MakeLine(int amountOfEnemy, Vector3 startPos, Vector3 moveDirection, Vector3 gapBtwEnemy)
    {
        // Enemies are laid out from startPos along gapBtwEnemy, which is at right angles to the
        // movement for every dirType.
        for (int i = 0; i < amountOfEnemy; i++)
        {
            MakeWalker(startPos, moveDirection);
            startPos += gapBtwEnemy;
        }
    }

    void MakeWalker(Vector3 startPos, Vector3 _moveDirection)
    {
        // Pool index 2 is the enemy type spawned by every pattern here.
        IngameEnemy enemy = NewObjectPoolManager.Instance.GetEnemyByIndex(2);
        enemy.transform.position = startPos;
        enemy.SetMoveDirection(_moveDirection);

        // Position and direction are set before Init, which receives the stage index shared by all
        // waves on this spawner.
        enemy.Init(currentStageIndex);

        // Adding the enemy here lets MonsterSpawnManager track every enemy this spawner creates.
        MonsterSpawnManager.Instance.ingameEnemies.Add(enemy);
    }

    Vector3 GetRandomEdgePosVectorByIndex(int index = 0)
    {
        Vector3 result;

        switch (index)
        {
            case 0:
                // Viewport coordinates: x between 0.1 and 0.7 leaves room to the right for a line
                // growing toward +x, and y of 1 is the top edge.
                result = new Vector3(Random.Range(0.1f, 0.7f), 1f, 0f);
                break;

            case 1:
                result = new Vector3(Random.Range(0.1f, 0.7f), 0f, 0f);
                break;

            case 2:
                result = new Vector3(1, Random.Range(0.1f, 0.7f), 0f);
                break;

            case 3:
                result = new Vector3(0f, Random.Range(0.1f, 0.7f), 0f);
                break;

            default:
                result = new Vector3(Random.Range(0.1f, 0.7f), 1f, 0f);
                break;
        }

        // Converted through the camera, then z is forced to 0 so enemies sit on the gameplay
        // plane.
        result = mainCamera.ViewportToWorldPoint(result);
        result.z = 0;

        return result;
    }

    Vector3 GetMoveDirecionByIndex(int index = 0)
    {
        Vector3 result;
        
        switch (index)
        {
            case 0:
                result = Vector3.down;
                break;

            case 1:
                result = Vector3.up;
                break;

            case 2:
                result = Vector3.left;
                break;

            case 3:
                result = Vector3.right;
                break;

            default:
                result = Vector3.down;
                break;
        }
        return result;
    }

    /// <summary>
    /// Cases 0 and 1 lay lines out horizontally for the top and bottom edges; cases 2 and 3 lay
    /// them out vertically for the right and left edges.
    /// </summary>
    Vector3 GetGapBtwEnemyByIndex(int index = 0)
    {
        Vector3 result;

        switch (index)
        {
            case 0:
                result = Vector3.right * distanceBtwEnemy;
                break;

            case 1:
                result = Vector3.right * distanceBtwEnemy;
                break;

            case 2:
                result = Vector3.up * distanceBtwEnemy;
                break;

            case 3:
                result = Vector3.up * distanceBtwEnemy;
                break;

            default:
                result = Vector3.right * distanceBtwEnemy;
                break;
        }
        return result;
    }

    Vector3 GetWarningPosOffsetByIndex(int index = 0)
    {
        Vector3 result;

        switch (index)
        {
            case 0:
                result = Vector3.down;
                break;

            case 1:
                result = Vector3.up;
                break;

            case 2:
                result = Vector3.left;
                break;

            case 3:
                result = Vector3.right;
                break;

            default:
                result = Vector3.down;
                break;
        }
        return result;
    }

    Vector3 GetRandomAreaPosVector()
    {
        // Limited to the middle half of the viewport on each axis.
        Vector3 result = new Vector3(Random.Range(0.25f, 0.75f), Random.Range(0.25f, 0.75f), 0f);
        result = mainCamera.ViewportToWorldPoint(result);
        result.z = 0;
        return result;
    }
}
