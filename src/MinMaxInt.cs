using System;

/// <summary>
/// A range of whole numbers, both ends included.
/// </summary>
[Serializable]
public struct MinMaxInt
{
    public int Min;

    public int Max;

    public int RandomValue()
    {
        return UnityEngine.Random.Range(Min, Max + 1);
    }
}
