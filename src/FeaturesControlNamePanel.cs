/*
 * Holds the references for a name panel: its mouse enter/exit and click triggers, its display
 * objects and a paint-control tab.
 */
using UnityEngine.UI;
using UnityEngine;

public class FeaturesControlNamePanel : MonoBehaviour
{
	public MouseEnterExitTrigger MouseEnterExit;
	public MousePointerClickTrigger MouseClick;
	public GameObject Hover;
	public GameObject CampName;
	public GameObject NameObject;
	public GameObject CustomizeObject;
	public FeaturesPaintControl PaintControlTab;
}
