using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu. Instance is the open menu, or null while none is open. It lists one saved world
/// per save, cloned from WorldTemplate and named after the save: its button closes the menu and
/// loads the save, its delete button deletes the save and the entry.
/// </summary>
public class MainMenuHandler : MonoBehaviour
{
    public static MainMenuHandler Instance;

    public MainMenuWorldHandler WorldTemplate;

    private readonly List<MainMenuWorldHandler> worlds = new List<MainMenuWorldHandler>();

    private void OnEnable()
    {
        Instance = this;
        ShowWorlds();
    }

    private void OnDisable()
    {
        Instance = null;
    }

    private void ShowWorlds()
    {
        foreach (MainMenuWorldHandler world in worlds)
        {
            Destroy(world.gameObject);
        }
        worlds.Clear();
        foreach (string save in SaveGameManager.SaveNames())
        {
            MainMenuWorldHandler world = Instantiate(WorldTemplate, WorldTemplate.transform.parent);
            world.name = save;
            world.gameObject.SetActive(true);
            world.Name.text = save;
            world.Button.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                SaveGameManager.Instance.Load(save);
            });
            world.DeleteButton.onClick.AddListener(() =>
            {
                SaveGameManager.Delete(save);
                worlds.Remove(world);
                Destroy(world.gameObject);
            });
            worlds.Add(world);
        }
    }
}
