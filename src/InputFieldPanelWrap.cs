/*
 * Message panel wrapper that reads and writes an input field's text and placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 인풋필드 기반으로 문구가 들어가는 팝업입니다. 
/// </summary>
public class InputFieldPanelWrap : MessagePanelWrap
{
	[SerializeField] InputField inputField;

	public void SetPlaceHolder(string placeHolder)
	{
		// The placeholder object must carry a Text component.
		if (inputField != null) inputField.placeholder.GetComponent<Text>().text = placeHolder;
	}
	
	public string GetInputString()
	{	
		// With no field assigned, the getter returns an empty string.
		if (inputField != null)
			return inputField.text;
		else 
			return string.Empty; 
	}

	public void SetInputString(string inputStr)
	{
		inputField.text = inputStr;
	}
}
