/*
 * Shows a countdown as minutes:seconds on a UILabel. Show sets the start value and makes the label
 * visible. The caller then runs CoroutineTimer, which decrements once per second, redraws the
 * label and hides it at zero. SetTimer and AddLable change the remaining count while it runs.
 */
using UnityEngine;
using System.Collections;

public class GuiTimer : MonoBehaviour 
{
	private UILabel m_label;
	
	private int m_second;
	
	// Use this for initialization
	void Awake () 
	{
		m_label = GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	//Show
	public void Show(int second)
	{
		if (m_label.active == false)
		{
			m_label.gameObject.SetActive(true);
			m_second = second;
			
			SetLable(m_second);
			// Show draws the given value and then adds one, because the coroutine decrements
			// before its first redraw, so the first tick shows the same value again.
			m_second++;
		}
	}
	
	//Hide
	public void Hide()
	{
		m_label.text = string.Empty;
		m_label.gameObject.SetActive(false);
	}

	public void SetTimer(int second)
	{
		m_second = second;
	}
	
	//Coroutine
	public IEnumerator CoroutineTimer()
	{
		while(true)
		{
			m_second--;
			
			SetLable(m_second);
			
			if (m_second <= 0)
			{
				Hide();
				yield break;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	public void AddLable(int second)
	{
		m_second += second;
		
		SetLable(m_second);
	}
	
	//Set lable
	public void SetLable(int second)
	{
		// Capped at 3540 s, so the display never passes 59:00. Example: 75 gives minutes 1 and
		// seconds 15, shown as "1:15"; 5 gives "0:05".
		if (second > 3540)
		{
			second = 3540;
		}
		
		int minutes = 0;
		int seconds = second;
		
		if (second >= 60)
		{
			minutes = second / 60;
			seconds = second % 60;
		}
		
		string strSecond = "00";
		if (seconds > 0)
		{
			if (seconds <= 9)
			{
				strSecond = "0" + seconds.ToString();
			}
			else 
			{
				strSecond = seconds.ToString();
			}
		}
		
		m_label.text = minutes.ToString() + ":" + strSecond;
	}
}
