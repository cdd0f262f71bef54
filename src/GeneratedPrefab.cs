/*
 * Stores one serialized path string on a GameObject and has no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GeneratedPrefab : MonoBehaviour
{

    /// <summary>
    /// Public, so Unity serializes it and shows it in the Inspector.
    /// </summary>
    public string PrefabPath;

}
