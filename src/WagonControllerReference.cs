/*
 * Lets an object hold a reference to its wagon's WagonControllerEx through a public field.
 */
using UnityEngine;

public class WagonControllerReference : MonoBehaviour
{
	public WagonControllerEx WagonController;
}
