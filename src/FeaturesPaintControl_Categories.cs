using UnityEngine;

/// <summary>
/// A tab button of a paint menu; Select and Deselect show or hide its highlight.
/// </summary>
public class FeaturesPaintControl_Categories : MonoBehaviour
{
    public GameObject Highlight;

    public void Select()
    {
        Highlight.SetActive(true);
    }

    public void Deselect()
    {
        Highlight.SetActive(false);
    }
}
