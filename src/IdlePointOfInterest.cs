using UnityEngine;

/// <summary>
/// A point where a character idles (sits, warms up): each action is done at its reference
/// transform, by whoever stands within its radius, for its duration.
/// </summary>
public class IdlePointOfInterest : PointOfInterest
{
    [System.Serializable]
    public class AvailableActionDescription
    {
        public Transform ReferenceTransform;
        public float ReferenceTransformRadius = 1f;
        public float Duration = 5f;
    }

    public AvailableActionDescription[] AvailableActions = new AvailableActionDescription[0];
}
