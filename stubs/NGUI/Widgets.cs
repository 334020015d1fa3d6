// A plain stand-in of NGUI 2's widgets and plain behaviours, written for these scripts.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	// the scale it woke with stands for the sprite's pixel size: there is no atlas to measure
	private Vector3 m_pixelScale;
	private bool m_hasPixelScale;

	void Awake()
	{
		if (!m_hasPixelScale)
		{
			m_pixelScale = transform.localScale;
			m_hasPixelScale = true;
		}
	}

	public void MakePixelPerfect()
	{
		Awake();
		transform.localScale = m_pixelScale;
	}
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

// behaviours the scripts only hold, enable or disable
public class UIImageButton : MonoBehaviour
{
}

public class UIDraggablePanel : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
}

public static class NGUITools
{
	public static float soundVolume = 1f;
}
