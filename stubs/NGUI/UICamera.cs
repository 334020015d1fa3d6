// A plain stand-in of NGUI 2's UICamera and UIButtonMessage, written for these scripts.
using System.Collections.Generic;
using UnityEngine;

// on the GUI camera: casts each touch into the camera's cullingMask and sends NGUI's messages
public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
	[System.NonSerialized] private Dictionary<int, GameObject> m_pressed;

	void Awake()
	{
		currentCamera = GetComponent<Camera>();
	}

	void Update()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
		{
			return;
		}
		if (m_pressed == null)
		{
			m_pressed = new Dictionary<int, GameObject>();
		}
		GameObject go;
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				go = Cast(cam, touch.position);
				if (go != null)
				{
					m_pressed[touch.fingerId] = go;
					Notify(go, "OnHover", true);
					Notify(go, "OnPress", true);
				}
			}
			else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && m_pressed.TryGetValue(touch.fingerId, out go))
			{
				m_pressed.Remove(touch.fingerId);
				Notify(go, "OnPress", false);
				if (go != null && Cast(cam, touch.position) == go)
				{
					Notify(go, "OnClick", null);
				}
				Notify(go, "OnHover", false);
			}
		}
	}

	static GameObject Cast(Camera cam, Vector2 position)
	{
		RaycastHit hit;
		Ray ray = cam.ScreenPointToRay(new Vector3(position.x, position.y, 0f));
		return Physics.Raycast(ray, out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask) ? hit.collider.gameObject : null;
	}

	static void Notify(GameObject go, string message, object arg)
	{
		if (go != null && go.activeInHierarchy)
		{
			Engine.Send(go, message, arg);
		}
	}
}

// sends functionName to target (its own object when empty) on click, with the button's object as NGUI does
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			Engine.Send(target != null ? target : gameObject, functionName, gameObject);
		}
	}
}
