/*
 * Rebuilds the tab strip's translated labels on Awake and on every enable, then has the strip
 * refresh its buttons.
 */
using UnityEngine;

public class LocalizationRouter : MonoBehaviour
{
	public string LocalizationPrefix;
	public UIWidgets.Tabs Tab;

	#region MonoBehaviour

	private void Awake()
	{
		UpdateTabNames();
	}

	private void OnEnable()
	{
		UpdateTabNames();
	}

	#endregion

	private void UpdateTabNames()
	{
		Tab.LocalizedNames = new string[Tab.TabObjects.Length];
		// Spaces are dropped from each tab name, so prefix "Tabs." and name "My Items" look up
		// "Tabs.MyItems".
		for (int i = 0; i < Tab.TabObjects.Length; i++)
			Tab.LocalizedNames[i] = (LocalizationPrefix + Tab.TabObjects[i].Name.Replace(" ", string.Empty)).Localize();
		Tab.UpdateButtonNames();
	}
}
