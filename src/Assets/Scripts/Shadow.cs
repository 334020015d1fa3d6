/*
 * Keeps a shadow under a pair of targets. Its width follows their horizontal spread, its x follows
 * targetCenter, and its alpha fades with its vertical distance from targetCenter. Start detaches
 * it so a parent's motion does not carry it.
 */
using UnityEngine;

public class Shadow : MonoBehaviour 
{
	public float scaleFactor = 5.0f;
	public float scaleMinFactor = 0.3f;

	public Transform targetA;
	public Transform targetB;
	public Transform targetCenter;

	private Transform m_cachedTransform;
	protected new Transform transform
	{
		get
		{
			if(m_cachedTransform == null)
			{
				m_cachedTransform = base.transform;
			}
			return m_cachedTransform;
		}
	}

	private Material m_material;
	private Color m_color;

	void Start () 
	{
		m_material = renderer.material;
		transform.parent = null;
	}
		
	// Update is called once per frame
	void Update () 
	{
		// Example: a spread of 0.1 gives 0.4. This is kept between scaleMinFactor and 1, then
		// scaled, so with scaleFactor 5 the width becomes 2.
		float offset = Mathf.Abs(targetA.position.x - targetB.position.x) * 4;

		if(offset < scaleMinFactor)
		{
			offset = scaleMinFactor;	
		}
		else if(offset > 1)
		{
			offset = 1;
		}

		Vector3 tempScale = transform.localScale;
		tempScale.x = offset * scaleFactor;
		transform.localScale = tempScale;	

		Vector3 tempPos = transform.position;
		tempPos.x = targetCenter.position.x;
		transform.position = tempPos;

		// Alpha is 1 when the shadow sits 0.4 below targetCenter and falls by 1 per unit away from
		// that point. Values outside 0 to 1 leave the previous alpha unchanged.
		float yAlpha = 1.0f - Mathf.Abs(transform.position.y - (targetCenter.position.y - 0.4f));		
		if(yAlpha >= 0 && yAlpha <= 1)
		{
			m_color = m_material.color;
			m_color.a = yAlpha;
			m_material.color = m_color;
		}
	}
}
