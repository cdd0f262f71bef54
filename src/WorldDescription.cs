using UnityEngine;

/// <summary>
/// The world's map, cut into nodes. Each node lists its points by kind of place: road and water
/// points, free squares of 5x5 and 3x3, and plane points. Instance is the world of the scene.
/// </summary>
public class WorldDescription : MonoBehaviour
{
    [System.Serializable]
    public class NodeDescription
    {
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
}
