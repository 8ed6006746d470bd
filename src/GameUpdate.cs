/*
 * Button handler that opens this game's listing in the Android store app through a market URI.
 */
using UnityEngine;

public class GameUpdate : MonoBehaviour
{
    public void OnClickUpdate()
    {
        Application.OpenURL("market://details?id=net.alsavo.madtank");
    }
}
