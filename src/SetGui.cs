/*
 * Static helpers enable or disable a Button and tint its image to match, white when enabled and
 * gray when disabled; SetButton picks between them by flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGui : MonoBehaviour 
{
	public static void SetButtonEnable(Button _button)
	{
		_button.enabled = true;
		_button.image.color = Color.white;
	}
	public static void SetButtonDisable(Button _button)
	{
		_button.enabled = false;
		_button.image.color = Color.gray;
	}

	public static void SetButton(Button _button, bool flag)
	{
		if ( flag ) SetButtonEnable(_button);
		else SetButtonDisable(_button);
	}
}
