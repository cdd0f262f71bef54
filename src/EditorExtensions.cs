/*
 * Nests two PropertyAttribute markers for inspector fields; the bit-mask one keeps the Type passed
 * to its constructor.
 */
using System;
using UnityEngine;

public static class EditorExtensions
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }

    public class BitMaskAttribute : PropertyAttribute
    {
        public Type propType;

        public BitMaskAttribute(Type aType) => this.propType = aType;
    }
}
