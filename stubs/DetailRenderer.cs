// Plain stand-in for the terrain detail renderer (grass and small details drawn around the camera).
// No renderer is rebuilt: it only counts the redraw requests it is given.
using UnityEngine;

public class DetailRenderer : MonoBehaviour
{
    public static DetailRenderer Instance;
    public int DetailUpdates;
    public int TextureCopies;

    private void Awake() => Instance = this;
    public void UpdateDetails() => DetailUpdates++;
    public void CopyTexture(bool immediate) => TextureCopies++;
}
