using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the logic of far-away world objects on and off by their distance to the main camera.
/// An element is enabled when it comes nearer than its enable distance (OnLodManagerEnable is
/// called) and disabled again only beyond its larger disable distance.
/// </summary>
public class DistanceBasedLogicManager : MonoBehaviour
{
    private class Element
    {
        public ResourceBasedBehaviour Behaviour;
        public float EnableDistance;
        public float DisableDistance;
        public bool Enabled;
    }

    private static DistanceBasedLogicManager instance;

    private readonly List<Element> elements = new List<Element>();

    public static DistanceBasedLogicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Distance Based Logic Manager").AddComponent<DistanceBasedLogicManager>();
            }
            return instance;
        }
    }

    public void AddElement(ResourceBasedBehaviour behaviour, float enableDistance, float disableDistance)
    {
        elements.Add(new Element { Behaviour = behaviour, EnableDistance = enableDistance, DisableDistance = disableDistance });
    }

    public void RemoveElement(ResourceBasedBehaviour behaviour)
    {
        elements.RemoveAll(e => e.Behaviour == behaviour);
    }

    private void Update()
    {
        Vector3 viewer = MainCameraAccessor.CameraMainTransform != null ? MainCameraAccessor.CameraMainTransform.position : Vector3.zero;
        foreach (Element element in elements.ToArray())
        {
            if (element.Behaviour == null)
            {
                elements.Remove(element);
                continue;
            }
            float distance = Vector3.Distance(element.Behaviour.transform.position, viewer);
            if (!element.Enabled && distance < element.EnableDistance)
            {
                element.Enabled = true;
                element.Behaviour.OnLodManagerEnable();
            }
            else if (element.Enabled && distance > element.DisableDistance)
            {
                element.Enabled = false;
            }
        }
    }
}
