// A plain stand-in of iTween, written for these scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One component per running tween, on the object it moves or turns; it advances in its Update by game time
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad }

	private static List<iTween> s_tweens = new List<iTween>();

	// the running tweens; tweens of destroyed objects leave it
	public static List<iTween> tweens
	{
		get
		{
			s_tweens.RemoveAll(t => t == null);
			return s_tweens;
		}
	}

	public string type;		// "move" or "rotate"
	public float time = 1f;
	/// <summary>
	/// Linear by default here, while iTween's own default ease is easeOutExpo.
	/// </summary>
	public EaseType easeType = EaseType.linear;
	private float m_running;
	private Vector3 m_fromPosition;
	private Vector3 m_toPosition;
	private Quaternion m_fromRotation;
	private Quaternion m_toRotation;

	// "position": world position to reach, "time": seconds, "easetype": EaseType or its name; other keys are ignored
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, "move", args);
		t.m_fromPosition = target.transform.position;
		t.m_toPosition = args.Contains("position") ? (Vector3)args["position"] : t.m_fromPosition;
	}

	// "rotation": world Euler angles to reach, "time", "easetype"
	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, "rotate", args);
		t.m_fromRotation = target.transform.rotation;
		t.m_toRotation = args.Contains("rotation") ? Quaternion.Euler((Vector3)args["rotation"]) : t.m_fromRotation;
	}

	// moves the object part of the way to "position": deltaTime / "time" of what is left, at each call
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		if (!args.Contains("position"))
			return;
		float time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		float part = time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
		Vector3 from = target.transform.position;
		target.transform.position = from + ((Vector3)args["position"] - from) * part;
	}

	// ends every tween on the object
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			t.Dispose();
	}

	private static iTween Launch(GameObject target, string type, Hashtable args)
	{
		// a new tween of a kind replaces the running one of that kind: two would fight
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.type == type)
				old.Dispose();
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		if (args.Contains("time"))
			t.time = Convert.ToSingle(args["time"]);
		object ease = args["easetype"];
		if (ease is EaseType)
			t.easeType = (EaseType)ease;
		else if (ease is string)
			t.easeType = (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true);
		s_tweens.Add(t);
		return t;
	}

	void Update()
	{
		m_running += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(m_running / time) : 1f;
		float e = Ease(easeType, p);
		if (type == "move")
			transform.position = m_fromPosition + (m_toPosition - m_fromPosition) * e;
		else
			transform.rotation = Quaternion.Slerp(m_fromRotation, m_toRotation, e);
		if (p >= 1f)
			Dispose();
	}

	void OnDestroy()
	{
		s_tweens.Remove(this);
	}

	private void Dispose()
	{
		s_tweens.Remove(this);
		enabled = false;
		Destroy(this);
	}

	private static float Ease(EaseType ease, float p)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return p * p;
			case EaseType.easeOutQuad: return p * (2f - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			default: return p;
		}
	}
}
