using UnityEngine;

public class GuiBayHeartButton : MonoBehaviour 
{
	public int price;
	public int heartCount;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnClick()
	{
		// Buying needs at least the full price; otherwise nothing is charged and the money popup
		// opens instead.
		if (Singleton<MoneyBar>.Instance.money >= price)
		{
			Singleton<MoneyBar>.Instance.cashMoney(price);
			Singleton<HeartButton>.Instance.AddHearts(heartCount);
		}
		else
		{
			Singleton<InputController>.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY);
		}
	}
}
