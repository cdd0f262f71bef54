using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows short messages to the player on the screen. Each message stays for its duration and is
/// then dropped; Messages holds those shown now, the oldest first.
/// </summary>
public class InformationalScreen : MonoBehaviour
{
    public class Message
    {
        public string Text;
        public InformationalScreen_InGame.EMessageSize Size;
        public float FadeTime;
        public float ShownUntil;
        public bool Unscaled;
    }

    private static InformationalScreen instance;

    public readonly List<Message> Messages = new List<Message>();

    public static InformationalScreen Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Informational Screen").AddComponent<InformationalScreen_InGame>();
            }
            return instance;
        }
    }

    /// <summary>With unscaled set, the duration runs on real time, not game time.</summary>
    public void AddMessage(string text, InformationalScreen_InGame.EMessageSize size, float duration = 3f, float fadeTime = 0.5f, bool unscaled = false)
    {
        Messages.Add(new Message { Text = text, Size = size, FadeTime = fadeTime, ShownUntil = (unscaled ? Time.unscaledTime : Time.time) + duration, Unscaled = unscaled });
    }

    public void AddSmallMessage(string text, float duration, float fadeTime, bool unscaled)
    {
        AddMessage(text, InformationalScreen_InGame.EMessageSize.Small, duration, fadeTime, unscaled);
    }

    private void Update()
    {
        Messages.RemoveAll(m => m.ShownUntil < (m.Unscaled ? Time.unscaledTime : Time.time));
    }
}
