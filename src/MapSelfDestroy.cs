/*
 * Destroys this object on the first frame its world x position falls below out_x, which is -516 by
 * default.
 */
using UnityEngine;

public class MapSelfDestroy : MonoBehaviour
{
    public int out_x = -516;
    void Start()
    {
    }
    void Update()
    {
        CheckDestroy();
    }
    private void CheckDestroy()
    {
        if (transform.position.x < out_x)
        {
            Destroy(gameObject);
        }
    }
}
