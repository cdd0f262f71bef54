using System;

/// <summary>
/// A range of floats.
/// </summary>
[Serializable]
public struct MinMaxFloat
{
    public float Min;

    public float Max;
}
