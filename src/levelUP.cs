/*
 * Level-up text placed at local position (0,600,0) that flickers between random colors every frame
 * and destroys itself one second after setPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; // uGUIを使用する際には必要
public class levelUP : MonoBehaviour
{   
    private Vector2 localPos = Vector2.zero;
// Start is called before the first frame update
    void Start()
    {
        this.transform.localScale = new Vector3(1,1,1);
    }

    // Update is called once per frame
    void Update()
    {
        // Integer Random.Range excludes its upper bound, so each channel is 0 or 1, giving one of
        // eight colors from black to white.
        this.GetComponent<Text>().color = new Color(Random.Range(0,2),Random.Range(0,2),Random.Range(0,2));
    }

    public void setPosition(Vector3 tgt,string tx, float upto)
    {
        this.GetComponent<Text>().text = tx;


        
        this.transform.localPosition = new Vector3(0,600,0);

        
        StartCoroutine(LateStart(1.0f));
    }

    private void endAnime(){
        Destroy(this.gameObject);
    }

    IEnumerator LateStart(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
