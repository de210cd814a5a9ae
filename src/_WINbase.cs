/*
 * Base MonoBehaviour for pop-up windows that scale from 0.15 to full size over 0.2 s and back.
 * show sets GM.winbaseON, GM.transitLock and GM.nowOpenWin; showEnd releases the lock and calls
 * showDone, which sets nowshow. hide starts the shrink, and hideEnd clears the flags, deactivates
 * the window and calls hideDone. showImmediate and hideImmediate skip the tween. Update closes the
 * window on any back input.
 */
using UnityEngine;
using UnityEngine.UI;

public class _WINbase : MonoBehaviour {
	[HideInInspector]
    public gameController GC;
	[HideInInspector]
    public main mainController;
    [HideInInspector]
    public int sceneID;
    [HideInInspector]
    public inputController inputController;


    /// <summary>
    /// True only between showDone and hideDone; show sets it back to false as the animation starts.
    /// </summary>
    public bool nowshow = false;
	

    void Start () 
    {}

    void Awake() { }


    void Update()
    {

        // Unlike the panel base, this check leaves out GM.winbaseON, which the window sets itself
        // while open.
        if (!GC.dialogueON && !GM.blackScreenON && sceneID == inputController.scene)
        {
            // Z counts as back only when no InputField among the children has focus, so typing a z
            // into a field does not close the window.
            if (Input.GetKeyUp(KeyCode.Escape) || GC.Player0.GetButtonUp("DEFENCE") || GC.Player0.GetButtonUp("CANCEL") ||
                 (Input.GetKeyUp(KeyCode.Z) && !System.Array.Exists(GetComponentsInChildren<InputField>(), f => f.isFocused)) || Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt) ||  Input.GetMouseButtonUp(1) )
			{

                hide();

            }
        }

        MyUpdate();

    }

		

    public virtual void MyUpdate() { }


	/// <summary>
	/// Plays no sound and sets neither transitLock nor winbaseON; it shows the window at full scale
	/// and calls showDone at once.
	/// </summary>
	public void showImmediate()
	{
        if(!GM.transitLock){

			GC = GameObject.Find("gameController").GetComponent<gameController>();
			mainController = GC.mainController;
            inputController = mainController.frontCanvas.transform.Find("inputController").GetComponent<inputController>();
    
            transform.localScale = new Vector3(1f,1f,1f);
			this.gameObject.SetActive(true);
            GM.nowOpenWin = true;
            showDone();

		}
		
	
	}


    public void show()
    {
        if(!GM.transitLock){

            nowshow = false;
            
			GC = GameObject.Find("gameController").GetComponent<gameController>();
			mainController = GC.mainController;
            inputController = mainController.frontCanvas.transform.Find("inputController").GetComponent<inputController>();
            
            GM.winbaseON = true;
			this.gameObject.SetActive(true);
	        GC.PlaySE(SEType.Enter);
	        GM.transitLock = true;
            GM.nowOpenWin = true;

			// Starts at 0.15 scale so the easeOutQuad tween grows the window to full size.
			transform.localScale = new Vector3(0.15f,0.15f,0.15f);

			//解説
			LeanTween.scale(this.gameObject,new Vector3(1,1,1) , 0.2f).setOnComplete(showEnd).setEase(LeanTweenType.easeOutQuad);// do something on complete


		}



    }

    public void showEnd()
    {
        
        GM.transitLock = false;
        showDone();

		
    }

    public virtual void showDone()
    {
        nowshow = true;
    }

	public virtual void childShowEnd()
    {
    
    }

	public virtual void childHideStart()
    {
    }

	public virtual void childHideEnd()
    {
    }

	/// <summary>
	/// Clears winbaseON but leaves nowOpenWin set, and does not call moveScene.
	/// </summary>
	public void hideImmediate()
	{

        if(!GM.transitLock){

			GM.winbaseON = false;
			this.gameObject.SetActive(false);
            hideDone();        

		}
	}

    public void hide()
    {
        if(!GM.transitLock){

            // The input scene is moved by -1 before the shrink tween starts, so the window stays
            // visible until hideEnd.
            inputController.moveScene(-1);//戻す

			//解説
			GM.transitLock = true;
            
			GC.PlaySE(SEType.Enter);
			LeanTween.scale(this.gameObject,new Vector3(0.15f,0.15f,0.15f) , 0.2f).setOnComplete(hideEnd).setEase(LeanTweenType.easeInQuad);// do something on complete

		}
    }


    /// <summary>
    /// nowOpenWin is cleared after hideDone, so a hideDone override still sees it set.
    /// </summary>
    public void hideEnd()
    {
		GM.winbaseON = false;
        GM.transitLock = false;
        this.gameObject.SetActive(false);

        hideDone();        

        GM.nowOpenWin = false;
    }

    public virtual void hideDone()
    {
        nowshow = false;
    }




}
