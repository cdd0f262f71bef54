using UnityEngine;

/// <summary>
/// Helpers on strings: a hash that is the same in every run (string.GetHashCode is not), and
/// loading the resource a string names.
/// </summary>
public static class StringExtensions
{
    public static int GetStableHashCode(this string text)
    {
        unchecked
        {
            int hash = 23;
            foreach (char c in text)
            {
                hash = hash * 31 + c;
            }
            return hash;
        }
    }

    public static T LoadAsResource<T>(this string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
