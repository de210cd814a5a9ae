// Stand-in for the mesh outline effect (the global Outline component) that the editors put on selected 3D objects: it keeps its colour and width, nothing is drawn.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public Color OutlineColor { get; set; } = Color.white;
    public float OutlineWidth { get; set; } = 2f;
}
