/*
 * Toggles game sound on and off, shows the state with the on or off sprite, and saves it under the
 * PlayerPrefs key "sound" (1 on, 0 off, default 1) on every pause notification and on quit.
 */
using UnityEngine;

public class GuiSoundButton : MonoBehaviour 
{
	public UISprite background;
	public string spriteNameOn;
	public string spriteNameOff;
	
	private bool m_isSoundEnabled;
	
	public bool IsSoundEnabled
	{
		get
		{
			return m_isSoundEnabled;
		}
		set
		{
			// The setter also pushes the value to AudioSystem, so every assignment, including
			// those in Awake, changes live audio.
			m_isSoundEnabled = value;
			AudioSystem.Instance.IsEnabled = m_isSoundEnabled;
		}
	}
	
	void Awake()
	{
		int isSoundEnabled= PlayerPrefs.GetInt("sound", 1);
		if (isSoundEnabled == 1) 
		{
			IsSoundEnabled = true;
			background.spriteName = spriteNameOn;
		}
		else 
		{
			IsSoundEnabled = false;
			background.spriteName = spriteNameOff;
		}
	}
	
	void OnClick () 
	{
		if (IsSoundEnabled == true) 
		{
			IsSoundEnabled = false;
			background.spriteName = spriteNameOff;
		}
		else 
		{
			IsSoundEnabled = true;
			background.spriteName = spriteNameOn;
		}
	}
	
	void OnApplicationPause(bool state)
	{
		if (IsSoundEnabled == true)
		{
			PlayerPrefs.SetInt("sound", 1);
		}
		else
		{
			PlayerPrefs.SetInt("sound", 0);
		}
	}
	
	void OnApplicationQuit()
	{
		if (IsSoundEnabled == true)
		{
			PlayerPrefs.SetInt("sound", 1);
		}
		else
		{
			PlayerPrefs.SetInt("sound", 0);
		}
	}
}
