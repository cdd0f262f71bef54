using UnityEngine;

/// <summary>
/// The world's map, cut into nodes. Each node lists its points by kind of place: road and water
/// points, free squares of 5x5 and 3x3, and plane points. Instance is the world of the scene.
/// </summary>
public class WorldDescription : MonoBehaviour
{
    /// <summary>The free squares a spot can be moved to.</summary>
    public enum ESpotSize
    {
        _3x3,
        _5x5
    }

    [System.Serializable]
    public class NodeDescription
    {
        /// <summary>The middle of the node's cell on the map.</summary>
        public Vector3 Center;

        /// <summary>The index in Nodes of the nearest node with road points, baked with the points; -1 when there is none.</summary>
        public int NearestRoadNode = -1;

        public Vector3[] RoadPoints = new Vector3[0];
        public Vector3[] WaterPoints = new Vector3[0];
        public Vector3[] _5x5Points = new Vector3[0];
        public Vector3[] _3x3Points = new Vector3[0];
        public Vector3[] PlanePoints = new Vector3[0];
    }

    public static WorldDescription Instance;

    public NodeDescription[] Nodes = new NodeDescription[0];

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>The node whose cell holds the position: the one with the nearest center on the ground plane.</summary>
    public NodeDescription getNodeAtPosition(Vector3 position)
    {
        NodeDescription nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (NodeDescription node in Nodes)
        {
            float distance = (node.Center - position).ToPlaneXZ().sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearest = node;
                nearestDistance = distance;
            }
        }
        return nearest;
    }
}
