using UnityEngine;

/// <summary>
/// The features menu (map, tribe, objectives, ...). Active while it is shown; Close hides it.
/// </summary>
public class MenuFeatures : MonoBehaviour
{
    public static MenuFeatures Instance;

    public static bool Active;

    public TabsController Tabs;

    /// <summary>The menu's tab bar: SelectTab shows the tab of that name, an empty name none.</summary>
    [System.Serializable]
    public class TabsController
    {
        public GameObject[] Tabs = new GameObject[0];

        public void SelectTab(string name)
        {
            foreach (GameObject tab in Tabs)
            {
                tab.SetActive(tab.name == name);
            }
        }
    }

    private void OnEnable()
    {
        Instance = this;
        Active = true;
    }

    private void OnDisable()
    {
        Active = false;
    }

    public static void Close()
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(false);
        }
    }
}
