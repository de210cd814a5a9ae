/*
 * Destroys its object once mCur, advanced by frame time, passes mLength. mLength comes from the
 * inspector, from setLifeTime, or at Start from the length of the Animator's current state.
 */
using UnityEngine;

public class destroyAnime : MonoBehaviour {
    [SerializeField]
    private float mLength;

    private float mCur;

    void Start () {
        // When an Animator is present, Start replaces any length set earlier through setLifeTime.
        if(this.GetComponent<Animator>()!=null){
        AnimatorStateInfo aniInfo = this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);//現在のstateInfo
        mLength = aniInfo.length;
        mCur = 0.0f;
        }
    }

    public void setLifeTime(float tm){

        mLength = tm;

    }

    void Update () {
        mCur += Time.deltaTime;
        if(mCur > mLength){
            GameObject.Destroy(this.gameObject);
        }
        
    }
}
