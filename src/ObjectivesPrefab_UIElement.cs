/*
 * Holds public references for one objective entry and has no behaviour of its own, so other
 * scripts set them.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ObjectivesPrefab_UIElement : MonoBehaviour
{
    public Image Background, Icon, Selected;
    public Sprite DefaultSprite, SelectedSprite;
    public GameObject Hover, GlowBG;
    public Button CancelButton, ShowOnMap;
    /// <summary>
    /// These are UnityEngine.UI Text components, not TextMeshPro.
    /// </summary>
    public Text HeaderText, DistanceText, SkillPoint;
}
