/*
 * Fire area that grows to unit scale over one second once initialize runs. It deals its stored
 * attack to monsters, burns burnable objects it touches, and removes itself after three seconds.
 */
using UnityEngine;

public class fireframe : MonoBehaviour
{
    private int attackPoint;
    // Start is called before the first frame update
    void Start()
    {
        Destroy(gameObject, 3f);
        Destroy(this, 3.3f);
    }

    public void initialize(int attackPoint)
    {
        this.attackPoint = attackPoint;
        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 1f).setEase(LeanTweenType.linear);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("monster"))
        {
            other.SendMessage("attackedFromPlayer", attackPoint);
        }
        else if (other.gameObject.CompareTag("burnable"))
        {
            other.SendMessage("burn");
        }

    }

}
