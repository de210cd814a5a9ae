using UnityEngine;

public class ChangeMeshRendererColor : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Reading .material creates a per-object material copy, so only this renderer turns red.
        GetComponent<MeshRenderer>().material.color = Color.red;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
