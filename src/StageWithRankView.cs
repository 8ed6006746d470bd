/*
 * Fills a text label from a localized trophy template with the stage and rank; the wide flag
 * selects the second template.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageWithRankView : MonoBehaviour
{
    [SerializeField]
    Text view;
    private const string form0 = "stageWithRankForm0";
    private const string form1 = "stageWithRankForm1";
    
    public void SetStageWithRankView(int stage, int rank, bool isWide = false)
    {
        view.text = string.Format( AlsaVo.Language.Instance.Get("trophy", isWide? form1 : form0), stage.ToString(),(rank).ToString());
    }
}
