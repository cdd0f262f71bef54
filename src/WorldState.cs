using UnityEngine;

/// <summary>
/// The state of the running world, one per scene (Instance is set when it wakes).
/// LoadingWorldState is true while a saved world is being loaded; PlayerDied once the player has died.
/// </summary>
public class WorldState : MonoBehaviour
{
    public static bool LoadingWorldState;

    public static WorldState Instance;

    public bool PlayerDied;

    /// <summary>Whether the first tutorial is done, and the totem animal chosen (empty until chosen).</summary>
    public bool InitialTutorialCompleted;

    public string TotemAnimal = string.Empty;

    /// <summary>The point the player marked on the map.</summary>
    public Vector3 MapHighlightPoint;

    /// <summary>The spawn difficulty chosen for this world: 0 is the easiest.</summary>
    public int SelectedSpawnDifficulty;

    /// <summary>The player's skill points and karma.</summary>
    public int SP;

    public int Karma;

    public NameGenerator Names = new NameGenerator();

    /// <summary>Adds skill points and karma; source names what they were earned for (for the reader of a call).</summary>
    public void AddSpAndKarma(int sp, int karma, string source)
    {
        SP += sp;
        Karma += karma;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StartCoroutine(WorldSavePoint_Manual.CheckAllPoints());
    }
}
