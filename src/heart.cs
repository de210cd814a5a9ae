using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// heartController sizes each heart mask; this component adds no behaviour of its own.
/// </summary>
public class heart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
