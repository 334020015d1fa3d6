/*
 * Marks InputController as focused while the pointer hovers over or presses this widget, which
 * makes WeaponController ignore slides. Releasing a press clears the flag after 0.1 s; hovering
 * out clears it only when not pressed.
 */
using UnityEngine;

public class GuiUpdateFocus : MonoBehaviour 
{
	public bool isTap;

	// Use this for initialization
	void Awake () 
	{
		isTap = false;
	}
	
	void OnHover(bool isOver) 
	{
		if (isOver == true) 
		{
			InputController.Instance.isFocus = true;
		}
		else if (isTap == false) 
		{
			InputController.Instance.isFocus = false;
		}
	}
	
	void OnPress(bool isDown) 
	{
		if (isDown == true)
		{
			isTap = true;
		}
		else 
		{
			isTap = false;
			Invoke("OutFocus", 0.1f);
		}
	}
	
	void OutFocus()
	{
		InputController.Instance.isFocus = false;
	}
}
