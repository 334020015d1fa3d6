/*
 * One tab in a tab strip. A click asks the GuiTabController on the parent transform to select this
 * tab, and that controller calls Activate or Deactivate to show or hide the root content object.
 * If root carries its own GuiTabController, its nested tabs are switched along with it. SetEnabled
 * toggles this tab's collider and every GuiWeaponButton under root.
 */
using UnityEngine;

public class GuiTab : MonoBehaviour 
{
	public GameObject root;
	public UIGrid grid;

	private GuiTabController m_tabController;
	
	private GuiTabController m_rootTabController;

	/// <summary>
	/// False until Start runs; while it is false, SetEnabled does nothing.
	/// </summary>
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
	
	// Use this for initialization
	void Start () 
	{
		//Parent tab controller
		m_tabController = transform.parent.GetComponent<GuiTabController>();
		
		//Root tab controller
		m_rootTabController = root.GetComponent<GuiTabController>();
		
		IsEnabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public virtual void Activate()
	{
		root.SetActive(true);
		root.SetActiveRecursively(true);
			     
		if (m_rootTabController)
		{
			m_rootTabController.Activate();
		}
	}
	
	public virtual void Deactivate()
	{
		root.SetActive(false);
		root.SetActiveRecursively(false);

		if (m_rootTabController)
		{
			m_rootTabController.Deactivate();
		}
	}
	
	void OnClick()
	{
		m_tabController.SelectTab(this);
	}
	
	public void SetEnabled(bool val)
	{
		if (m_isEnabled == true)
		{
			if (collider)
			{
				collider.enabled = val;
			}
			
			GuiWeaponButton []weapons = root.GetComponentsInChildren<GuiWeaponButton>();
			foreach (GuiWeaponButton weapon in weapons)
			{
				weapon.SetEnabled(val);
			}
		}
	}
}
