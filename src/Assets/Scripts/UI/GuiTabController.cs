/*
 * Keeps one child tab active at a time. Init collects the GuiTab components of direct children and
 * deactivates all but currentTab. SelectTab activates the chosen tab and deactivates the rest.
 * Init is called from Awake and returns at once on later calls, and each re-enable of the object
 * reselects currentTab.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiTabController : MonoBehaviour 
{
	//Current tab
	public GuiTab currentTab;
	
	//All tabs
	private List<GuiTab> m_guiTabs = new List<GuiTab>();
	
	private bool m_isInit;
	
	void Awake()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnEnable()
	{
		SelectTab(currentTab);
	}
	
	//Init
	public void Init()
	{
		if (!m_isInit)
		{
			m_isInit = true;
			// currentTab must be assigned in the inspector; it is activated before the child list
			// is gathered.
			currentTab.Activate();

			foreach (Transform guiTab in transform)
			{ 
				GameObject gui = guiTab.gameObject;
				
				GuiTab tab = gui.GetComponent<GuiTab>();
				if (tab)
				{
					m_guiTabs.Add(tab);
				}
			}
			
			foreach(GuiTab tab in m_guiTabs)
			{
				if (tab != currentTab)
				{
					tab.Deactivate();
				}
			}
		}
	}
	
	//Select tab
	public void SelectTab(GuiTab guiTab)
	{
		// Passing a tab that is not a direct child, or null, deactivates every tab, yet it still
		// becomes currentTab.
		foreach (GuiTab tab in m_guiTabs)
		{
			if (tab == guiTab)
			{
				tab.Activate();
			}
			else
			{
				tab.Deactivate();
			}
		}
		
		currentTab = guiTab;
	}
	
	//Select tab
	public void SelectTab(string name)
	{
		GuiTab tab = null;
		foreach (GuiTab guiTab in m_guiTabs)
		{
			// Matches the GameObject name exactly; an unknown name leaves the selection unchanged.
			if (guiTab.name == name)
			{
				tab = guiTab;
				break;
			}
		}
		
		if (tab != null)
		{
			SelectTab(tab);
		}
	}
	
	//Set enabled buttons
	public void SetEnabledButtons(bool val)
	{
		foreach (GuiTab tab in m_guiTabs)
		{
			tab.SetEnabled(val);
		}
	}
	
	//Activate
	public void Activate()
	{
		gameObject.SetActive(true);
	}

	//Deactivate
	public void Deactivate()
	{
		gameObject.SetActive(false);
		foreach (GuiTab guiTab in m_guiTabs)
		{
			guiTab.Deactivate();
		}
	}
}
