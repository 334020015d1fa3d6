/*
 * Holds the player's money, shows it as the amount followed by "$", and opens the store on click.
 * Money loads from PlayerPrefs with 600 as the default, resets to 600 when no briefing took place,
 * and is saved on destroy. Start switches the component off, since Update has no work.
 */
using UnityEngine;

public class MoneyBar : Singleton<MoneyBar> {

	public UILabel lable;
	int m_money;
	
	public UIImageButton button;
	public GameObject store;
	
	[HideInInspector]
	public 	bool 	clickEnabled = true;
	
	public int money{
		get{
			return m_money;
		}
	}
	
	
	void Start () {
		
		m_money = PlayerPrefs.GetInt("PlayerMoney", 600);
		if (!BriefingController.Instance.wasBriefing){
			m_money = 600;
		}
	
		UpdateLabel();
		enabled = false;
	}
	
	void Update () {
	}
	
	public void AddMoney(int count){
		// Income is ignored while the character has zero strength.
		if (!Character.Instance.IsZeroStrength){
			m_money  += count;
			UpdateLabel();
		}
	}
	
	public void cashMoney(int count){	
		m_money -= count;
		if (m_money < 0){
			m_money = 0;
		}
		UpdateLabel();
	}
	
	void UpdateLabel(){
		lable.text = m_money.ToString() + "$";
	}
	
	void OnClick () {
		if (clickEnabled){
			StoreController.Instance.ShowStore(string.Empty, string.Empty);
		}
	}
	
	
	public void ShowShopButton(bool show){
		if (show){
			// Both showing and hiding the shop button happen 0.1 seconds later through Invoke.
			Invoke("ShowShopBtn", 0.1f);
		}
		else{
			Invoke("HideShopBtn", 0.1f);
		}
	}
	
	
	public void Save() {
		PlayerPrefs.SetInt("PlayerMoney", m_money);
    }
	
	public void OnDestroy() {
       	Save();
	}
	
	private void ShowShopBtn(){
		button.gameObject.SetActive(true);
	}
	
	private void HideShopBtn(){
		button.gameObject.SetActive(false);
	}
}
