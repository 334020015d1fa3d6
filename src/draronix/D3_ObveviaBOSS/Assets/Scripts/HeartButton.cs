/*
 * Keeps the player's heart count, shows it on a label (values above 99 read "99+"), and loads it
 * from PlayerPrefs in Start and saves it on destroy. If no briefing took place, the count resets
 * to 2. On click, one heart is spent to restore the character's full strength; with no hearts
 * left, the store opens instead.
 */
using UnityEngine;

public class HeartButton : Singleton<HeartButton> {

	public UILabel lable;
	int m_heartCount;
	
	[HideInInspector]
	public 	bool 	clickEnabled = true;
	
	
	
	void Awake(){
	}
	
	void Start () {
		m_heartCount = PlayerPrefs.GetInt("PlayerHearts", 2);
		if (!BriefingController.Instance.wasBriefing){
			m_heartCount = 2;
		}
	
		UpdateLabel();
	}
	
	void Update () {
	}
	
	void UpdateLabel(){
		string words = string.Empty;
		
		if (m_heartCount > 99){
			words = "99+";
		}
		else{
			words = m_heartCount.ToString();
		}
		
		lable.text = words;
	}
	
	public void AddHearts(int count){	
		m_heartCount  += count;		
		UpdateLabel();
	}
	
	public void RemoveHearts(int count){	
		m_heartCount -= count;
		if (m_heartCount < 0){
			m_heartCount = 0;
		}
		
		UpdateLabel();
	}
	
	void OnClick () {
		if (clickEnabled){
			if (m_heartCount > 0 ){
				// At 75 percent strength or more a click does nothing and no heart is spent.
				if (Character.Instance.percentStrength < 75f){
					RemoveHearts(1);
					Character.Instance.ReestablishAllStrength();
				}
				
			}
			else{
				StoreController.Instance.ShowStore("HeartsButton", string.Empty);
			}
		}
	}
	
	public void Save() {
		PlayerPrefs.SetInt("PlayerHearts", m_heartCount);
    }
	
	public void OnDestroy() {
       	Save();
	}
}
