/// <summary>
/// Finds saved behaviours again by the scene id they were saved under.
/// </summary>
public static class SceneIdExtensions
{
    /// <summary>The behaviour with the id, or null when none has it or it is not a T.</summary>
    public static T FindWithSceneId<T>(this ResourceBasedBehaviour[] behaviours, string sceneId) where T : ResourceBasedBehaviour
    {
        if (string.IsNullOrEmpty(sceneId))
        {
            return null;
        }
        return System.Array.Find(behaviours, b => b != null && b.SceneId == sceneId) as T;
    }
}
