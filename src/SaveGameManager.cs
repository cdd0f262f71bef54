using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Saves the world to one file per save name in the game's data folder, and loads it back. A save
/// holds the world hour (the day follows from it) and the saved objects: each object under
/// DynamicObjectsRoot made from a prefab (GeneratedPrefab), with its position and the JSON of its
/// saved behaviours. Fields that hold engine objects, and settings marked kJsonIgnore, come back
/// from the prefab instead; saved objects find each other again by scene id.
/// </summary>
public class SaveGameManager : MonoBehaviour
{
    [Serializable]
    public class SavedObject
    {
        public string PrefabPath;
        public Vector3 Position;
        public Quaternion Rotation;
        public string[] Behaviours;
    }

    [Serializable]
    public class SavedWorld
    {
        public float WorldHour;
        public SavedObject[] Objects;
    }

    private static SaveGameManager instance;

    public static SaveGameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Save Game Manager").AddComponent<SaveGameManager>();
            }
            return instance;
        }
    }

    private static string PathOf(string saveName)
    {
        return Path.Combine(Application.persistentDataPath, saveName + ".save");
    }

    /// <summary>The names of the saves in the data folder.</summary>
    public static string[] SaveNames()
    {
        return Directory.Exists(Application.persistentDataPath) ? Directory.GetFiles(Application.persistentDataPath, "*.save").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray() : new string[0];
    }

    public static void Delete(string saveName)
    {
        File.Delete(PathOf(saveName));
    }

    /// <summary>Writes the world under the save name; the caller runs the save hooks around it.</summary>
    public static void Save(string saveName)
    {
        List<SavedObject> objects = new List<SavedObject>();
        foreach (Transform child in DynamicObjectsRoot.Instance.Transform)
        {
            GeneratedPrefab generated = child.GetComponent<GeneratedPrefab>();
            if (generated != null)
            {
                objects.Add(new SavedObject { PrefabPath = generated.PrefabPath, Position = child.position, Rotation = child.rotation, Behaviours = child.GetComponents<ResourceBasedBehaviour>().Select(SavedJson).ToArray() });
            }
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathOf(saveName), JsonUtility.ToJson(new SavedWorld { WorldHour = TimeManager.Instance.CurrentWorldHour, Objects = objects.ToArray() }));
    }

    /// <summary>The behaviour's JSON less the fields that come back from the prefab.</summary>
    private static string SavedJson(ResourceBasedBehaviour behaviour)
    {
        JsonObject json = JsonNode.Parse(JsonUtility.ToJson(behaviour)).AsObject();
        foreach (string field in json.Where(f => FromPrefab(f.Value)).Select(f => f.Key).ToList())
        {
            json.Remove(field);
        }
        return json.ToJsonString();
    }

    private static bool FromPrefab(JsonNode value)
    {
        if (value is JsonObject obj)
        {
            return obj.ContainsKey("instanceID") || obj.ContainsKey("kJsonIgnore") || obj.Any(f => FromPrefab(f.Value));
        }
        return value is JsonArray array && array.Any(FromPrefab);
    }

    /// <summary>Loads the save under the loading screen; a save that is not there is answered with a message.</summary>
    public void Load(string saveName)
    {
        if (!File.Exists(PathOf(saveName)))
        {
            InformationalScreen.Instance.AddSmallMessage("$SaveGame_NotFound".Localize(saveName), 3f, 0.5f, false);
            return;
        }
        StartCoroutine(LoadWorld(JsonUtility.FromJson<SavedWorld>(File.ReadAllText(PathOf(saveName)))));
    }

    /// <summary>
    /// Replaces the objects made from prefabs with the saved ones, their fields restored before they
    /// wake. Once they have started, every saved behaviour gets OnSaveGameLoaded and then OnPostLoad
    /// with all of them, all while LoadingWorldState is set.
    /// </summary>
    private IEnumerator LoadWorld(SavedWorld world)
    {
        GameplayEvents.LoadingScreenWillAppear.Trigger(new GameplayEvents.LoadingScreenWillAppearEvent());
        LoadingScreen_MenuHandler loadingScreen = FindObjectOfType<LoadingScreen_MenuHandler>(true);
        if (loadingScreen != null)
        {
            loadingScreen.gameObject.SetActive(true);
        }
        WorldState.LoadingWorldState = true;
        Transform root = DynamicObjectsRoot.Instance.Transform;
        root.gameObject.SetActive(false);
        foreach (GeneratedPrefab old in FindObjectsOfType<GeneratedPrefab>(true))
        {
            if (old != null)
            {
                DestroyImmediate(old.gameObject);
            }
        }
        TimeManager.Instance.CurrentWorldHour = world.WorldHour;
        List<ResourceBasedBehaviour> loaded = new List<ResourceBasedBehaviour>();
        foreach (SavedObject saved in world.Objects)
        {
            GameObject made = Instantiate(Resources.Load<GameObject>(saved.PrefabPath), root);
            made.transform.position = saved.Position;
            made.transform.rotation = saved.Rotation;
            ResourceBasedBehaviour[] behaviours = made.GetComponents<ResourceBasedBehaviour>();
            for (int i = 0; i < behaviours.Length && i < saved.Behaviours.Length; i++)
            {
                JsonUtility.FromJsonOverwrite(saved.Behaviours[i], behaviours[i]);
            }
            loaded.AddRange(behaviours);
        }
        root.gameObject.SetActive(true);
        yield return null;
        ResourceBasedBehaviour[] all = loaded.ToArray();
        foreach (ResourceBasedBehaviour behaviour in all)
        {
            behaviour.OnSaveGameLoaded(all);
        }
        foreach (ResourceBasedBehaviour behaviour in all)
        {
            behaviour.OnPostLoad(all);
        }
        WorldState.LoadingWorldState = false;
        if (loadingScreen != null)
        {
            loadingScreen.gameObject.SetActive(false);
        }
    }
}
