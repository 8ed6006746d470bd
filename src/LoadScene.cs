/*
 * A small scene-switch helper for UI events. It loads a scene by name (the play scene's name comes
 * from AlsaVo.Init.CurrentLoadScene), plays an optional load sound, and can start the logo intro
 * animation by its state name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// 씬 전환에 너무 많아 사용 만들어 놓음
/// </summary>
public class LoadScene : MonoBehaviour
{
    [SerializeField]
    private Animator gameLogoAnim;
    private const string gameLogoAnimKey = "GameLogoIntro";
    [SerializeField]
    private AudioSource loadSoundAs;
    public void OnClickLoadPlayScene()
    {
        LoadSceneByName(AlsaVo.Init.CurrentLoadScene);
    }
    public void LoadSceneByName(string sceneName)
    {
        // SceneManager.LoadScene finishes on a later frame, so the sound starts before the scene
        // switches.
        SceneManager.LoadScene(sceneName);
        if (loadSoundAs != null)
        {
            loadSoundAs.Play();
        }
    }

    public void OnGameLogOn()
    {
        gameLogoAnim.Play(gameLogoAnimKey);
    }
}
