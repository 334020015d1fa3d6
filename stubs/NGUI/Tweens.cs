// A plain stand-in of NGUI 2's tweeners, written for these scripts.
using UnityEngine;

// idle until Play: runs its factor to 1 (forward) or back to 0 over duration of game time
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	private float m_factor;
	private int m_direction;

	public void Play(bool forward)
	{
		m_direction = forward ? 1 : -1;
		enabled = true;
	}

	void Update()
	{
		if (m_direction == 0)
		{
			return;
		}
		float end = m_direction > 0 ? 1f : 0f;
		m_factor = duration > 0f ? Mathf.Clamp01(m_factor + m_direction * Time.deltaTime / duration) : end;
		Sample(m_factor);
		if (m_factor == end)
		{
			m_direction = 0;
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				Engine.Send(eventReceiver, callWhenFinished, this);
			}
		}
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}
}
