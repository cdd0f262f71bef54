using UnityEngine;

/// <summary>
/// How a settlement (or a boss camp) is set up. Its Limitations say where one may stand: on which
/// kind of place, how many may exist and how far from one another.
/// </summary>
public class SettlementSetupPreset : ScriptableObject
{
    [System.Serializable]
    public class LimitationsDescription
    {
        public enum EPreferredPlaceType
        {
            Plane,
            _3x3,
            _5x5,
            _RoadPoint,
            _WaterPoint
        }

        public EPreferredPlaceType PlaceType;

        /// <summary>At most this many may exist; 0 sets no limit.</summary>
        public int MaxExisting;

        /// <summary>The nearest similar one must be at least this far away; 0 sets no limit.</summary>
        public float MinDistanceToSimilar;

        /// <summary>How many units the settlement should hold.</summary>
        public MinMaxInt PreferredUnits;

        /// <summary>Whether a point with this many similar ones, the nearest that far away, fits.</summary>
        public bool Fits(Vector3 point, int similars, float closestDistance)
        {
            if (MaxExisting > 0 && similars >= MaxExisting)
            {
                return false;
            }
            return MinDistanceToSimilar <= 0f || similars == 0 || closestDistance >= MinDistanceToSimilar;
        }
    }

    public LimitationsDescription Limitations = new LimitationsDescription();

    /// <summary>The size of the settlement's layout.</summary>
    public Bounds Bounds;
}
