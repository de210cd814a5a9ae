/*
 * Three-dot loading indicator: children 0, 1 and 2 sit at half alpha while one at a time is drawn
 * at full alpha, moving on every half second.
 */
using UnityEngine;
using UnityEngine.UI;

public class loading : MonoBehaviour
{
    GameObject[] l = new GameObject[3];
    int now;
    float tm;
    // Start is called before the first frame update
    void Start()
    {
        now = 0;
        tm = 0;
        l[0] = transform.Find("0").gameObject;
        l[1] = transform.Find("1").gameObject;
        l[2] = transform.Find("2").gameObject;
        for(int i=0;i<3;i++){
            l[i].GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,0.5f);


        }
        l[now].GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,1.0f);

    }

    // Update is called once per frame
    void Update()
    {
        tm += Time.deltaTime;
        // tm resets to 0 rather than subtracting 0.5, so any time past the threshold is dropped.
        if(tm > 0.5f){
            
            l[now].GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,0.5f);
            // Wraps index 2 back to 0, giving the cycle 0, 1, 2, 0.
            if(now >= 2){
                now = 0;
            }else{
               now++; 
            }
            l[now].GetComponent<Image>().color = new Color(1.0f,1.0f,1.0f,1.0f);
            tm = 0;
        }
    }
}
