/*
 * Shop button for one weapon. It shows "buy name" and a price until the weapon is bought, then
 * only the name. Clicking it either buys the weapon with MoneyBar money or selects it in
 * WeaponController. Ownership is stored in PlayerPrefs under the button's name. Awake takes the
 * price from the Weapon and finds the Caption and Price child labels. Update redraws the sprite
 * and labels once and then disables itself; ExecuteInEditMode makes that redraw run in the editor
 * too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GuiWeaponButton : MonoBehaviour 
{
	public int price;
	public Weapon weapon;
	/// <summary>
	/// Used both as the shown caption and as the PlayerPrefs key, so two buttons with the same name
	/// share one purchase flag.
	/// </summary>
	public string name;
	public float scale;
	
	//When open
	private UILabel labelCaption;
	private UILabel labelPrice;
	
	private bool m_isBought;
	private bool m_isEnabled;
	
	public bool IsEnabled
	{
		get
		{
			return m_isEnabled;
		}
		set
		{
			m_isEnabled = value;
		}
	}
	
	public bool isBought
	{
		get
		{
			return m_isBought;
		}
		// Setting true writes the PlayerPrefs flag; setting false never clears it, so a stored
		// purchase stays stored.
		set
		{
			m_isBought = value;
			
			if (m_isBought == true)
			{
				labelCaption.text = name.ToLower();
				labelPrice.text = string.Empty;
				PlayerPrefs.SetInt(name, 1);
			}
			else
			{
				labelCaption.text = "buy " + name.ToLower();
				labelPrice.text = price.ToString();
			}
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		enabled = true;
		
		// The inspector price is overwritten by the weapon's own price on every Awake.
		price = weapon.price;
		
		//Caption label
		GameObject captionObj = Utils.GetChildByName(gameObject, "Caption", true);
		labelCaption = captionObj.GetComponent<UILabel>();
		
		//Price label
		captionObj = Utils.GetChildByName(gameObject, "Price", true);
		labelPrice = captionObj.GetComponent<UILabel>();
		
		int isBought = PlayerPrefs.GetInt(name, 0);
		if (isBought == 0) 
		{
			this.isBought = false;
		}
		else 
		{
			this.isBought = true;
		}
		
		IsEnabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (weapon != null)
		{
			UISprite sprite = null;
			//Sprite-View
			GameObject viewObj = Utils.GetChildByName(gameObject, "View", true);
			if (viewObj != null)
			{
				sprite = viewObj.GetComponent<UISprite>();
			}
			if (sprite)
			{
				sprite.spriteName = weapon.name;
				sprite.MakePixelPerfect();
				
				// A non-zero scale shrinks the pixel-perfect size by scale percent of 100 per
				// axis, plus an extra Utils.RelPrecent term on the longer axis. Example: scale 10
				// on a square 200x200 sprite subtracts 100*10*0.01 = 10 from each axis, giving
				// 190x190.
				if (scale != 0)
				{
					Vector2 sc = sprite.transform.localScale;
					
					float totalDelthaX = 100;
					float totalDelthaY = 100;
					
					if (sc.x > sc.y)
					{
						totalDelthaX += Utils.RelPrecent(sc.y, sc.x);
					}
					else if (sc.x < sc.y)
					{
						totalDelthaY += Utils.RelPrecent(sc.x, sc.y);
					}
					
					sc.x -= totalDelthaX * scale * 0.01f;
					sc.y -= totalDelthaY * scale * 0.01f;
					
					sprite.transform.localScale = sc;
				}
			}
			
			//Caption
			viewObj = Utils.GetChildByName(gameObject, "Caption", true);
			if (viewObj != null)
			{
				UILabel label = viewObj.GetComponent<UILabel>();
				if (label != null)
				{
					if (isBought == false)
					{
						label.text = "buy " + name.ToLower();
					}
					else
					{
						label.text = name.ToLower();
					}
				}
			}
			
			//Price
			viewObj = Utils.GetChildByName(gameObject, "Price", true);
			if (viewObj != null)
			{
				UILabel label = viewObj.GetComponent<UILabel>();
				if (label != null)
				{
					if (isBought == false)
					{
						label.text = price.ToString() + "$";
					}
					else
					{
						label.text = string.Empty;
					}
				}
			}
		}
		
		// Update runs once per enable, so re-enabling the component triggers a fresh redraw.
		enabled = false;
	}
	
	void OnClick()
	{
		if (isBought == false)
		{
			//Buy
			if (MoneyBar.Instance.money >= price)
			{
				isBought = true;
				MoneyBar.Instance.cashMoney(price);
			}
			else
			{
				InputController.Instance.guiPopupWindow.ShowWindow(GuiPopupWindow.WindowType.PWT_MONEY);
			}
		}
		
		// Checked again after the buy branch, so a weapon bought by this click is also selected at
		// once.
		if (isBought == true)
		{
			//Select
			WeaponController.Instance.SetWeapon(weapon.name);
		}
	}
	
	//Set enabled
	public void SetEnabled(bool val)
	{
		if (IsEnabled == true && collider != null)
		{
			collider.enabled = val;
		}
	}
}
