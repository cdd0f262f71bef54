/*
 * A component with two private methods, ShowObject and HideObject, whose bodies are empty.
 */
using UnityEngine;

public class WagonHorse : MonoBehaviour
{
	private void ShowObject()
	{
	}

	private void HideObject()
	{
	}
}
