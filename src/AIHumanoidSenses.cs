using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What an AI humanoid perceives: the enemy and the animal it currently sees. Every enabled
/// senses component is in AllSenses.
/// </summary>
public class AIHumanoidSenses : MonoBehaviour
{
    public static List<AIHumanoidSenses> AllSenses = new List<AIHumanoidSenses>();

    public Entity SeenEnemy;

    /// <summary>The enemy it is noticing but has not fully seen yet.</summary>
    public Entity GainingEnemy;

    public Entity SeenAnimal;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private void OnEnable()
    {
        AllSenses.Add(this);
    }

    private void OnDisable()
    {
        AllSenses.Remove(this);
    }
}
