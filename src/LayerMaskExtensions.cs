/*
 * Tests a layer's bit in a mask: ORing it in must leave the mask unchanged.
 */
using UnityEngine;

public static class LayerMaskExtensions
{
    public static bool Contains(this LayerMask mask, int layer) => (int)mask == ((int)mask | 1 << layer);
}
