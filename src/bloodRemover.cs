using UnityEngine;

/// <summary>
/// Lives for 0.5 s; any blood it touches in that time sinks and is removed.
/// </summary>
public class bloodRemover : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		Destroy(gameObject, 0.5f);
		Destroy(this, 0.5f);

	}

    void OnTriggerEnter(Collider other)
    {
		if (other.gameObject.CompareTag("blood"))
        {
			LeanTween.moveY(gameObject, -8f, 0.3f).setEase(LeanTweenType.easeInQuad).setIgnoreTimeScale(true);
			Destroy(other.gameObject, 0.5f);
        }
	}
}
