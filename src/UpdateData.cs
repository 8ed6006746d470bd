using UnityEngine;

/// <summary>
/// One entry of the update notes MenuManager lists: a header and a content text, each with its
/// color (UpdateList shows them).
/// </summary>
[System.Serializable]
public class UpdateData
{
    public string headerText;
    public Color headerColor = Color.white;
    public string contentText;
    public Color contentColor = Color.white;
}
