/*
 * Base MonoBehaviour for full-screen panels that slide in from the right over a parent panel and
 * slide back out. show looks up the controllers, locks transitions through GM.transitLock and
 * tweens this panel from x = GM.ScreenWidth to 0 while the parent moves to -ScreenWidth. When the
 * tween ends, showEnd releases the lock, deactivates the parent and calls the showDone hook. hide
 * runs the reverse, and hideEnd calls hideDone. The parent is told of each stage through
 * SendMessage calls to childShowEnd, childHideStart and childHideEnd. Update reads the back inputs
 * and a rightward swipe, and both call the hideStart hook, so show must run first to assign GC and
 * inputController.
 */
using UnityEngine;
using UnityEngine.UI;

public class _UIbase : MonoBehaviour {
    [HideInInspector]
    public gameController GC;
    [HideInInspector]
    public main mainController;
    [HideInInspector]
    public GameObject parentObj;
    [HideInInspector]
    public int sceneID;
    [HideInInspector]
    public inputController inputController;

    /// <summary>
    /// Swipe distances in inches (pixels divided by Screen.dpi), reset when a touch begins: ymove
    /// sums vertical travel in either direction and xmove sums rightward travel.
    /// </summary>
    public float ymove = 0;
    public float xmove = 0;
    // Use this for initialization
    public virtual void Start () {
		
	}

    public virtual void Awake() { }
	
	// Update is called once per frame
	public virtual void Update () {
    

        // Back inputs only count while no window, dialogue or black screen is up and this panel's
        // sceneID equals the current input scene, so only the active panel reacts.
        if(!GM.winbaseON && !GC.dialogueON && !GM.blackScreenON && sceneID == inputController.scene){

            // hideStart is an empty virtual hook here, so each subclass decides what a back press
            // does, usually calling hide.
            if (Input.GetKeyUp(KeyCode.Escape) || GC.Player0.GetButtonUp("DEFENCE") || GC.Player0.GetButtonUp("CANCEL") || 
                 Input.GetKeyUp(KeyCode.Z) || Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt) || Input.GetMouseButtonUp(1))
            {

                Debug.Log("<color=yellow>" + sceneID + " : " + mainController.IC.scene + "</color>");
                hideStart();
            }
        }

        // MyUpdate and the swipe check run every frame, even when the back-input gate above is
        // closed.
        MyUpdate();
        checkSwipe();
    }



    public virtual void MyUpdate() { }

    public void checkSwipe()
    {

        // Swipes are ignored during a card drag, a transition, an open window or a black screen,
        // and only the first touch is read.
        if (!GM.cardDrag && Input.touchCount > 0 && !GM.transitLock && !GM.nowOpenWin && !GM.blackScreenON)
        {

            Touch touch = Input.GetTouch(0);

            switch (touch.phase)
            {

                case TouchPhase.Began:

                    ymove = 0;
                    xmove = 0;


                    break;

                case TouchPhase.Moved:

                    ymove += Mathf.Abs(Input.GetTouch(0).deltaPosition.y) / Screen.dpi;

                    if (Input.GetTouch(0).deltaPosition.x > 0)
                    {

                        // A frame adds to xmove only while its signed vertical delta is under 0.1
                        // inch and total vertical travel is still under 0.25 inch.
                        if (Input.GetTouch(0).deltaPosition.y / Screen.dpi < 0.1f && ymove < 0.25f)
                        {
                            xmove += Input.GetTouch(0).deltaPosition.x / Screen.dpi;

                            // The panel follows the finger with its x capped at 300: at x 280, a
                            // delta of 40 gives 300, not 320, and y is forced to 0.
                            if (Mathf.Abs(Input.GetTouch(0).deltaPosition.y / Screen.dpi) < 0.1f)
                            {


                                float panelX = GetComponent<RectTransform>().anchoredPosition.x;

                                if (panelX + Input.GetTouch(0).deltaPosition.x > 300)
                                {
                                    panelX = 300f;
                                }
                                else
                                {
                                    panelX += Input.GetTouch(0).deltaPosition.x;
                                }

								GetComponent<RectTransform>().anchoredPosition = new Vector2(panelX, 0);
                            }

                            // Leaves the switch and skips the snap-back below, which handles every
                            // other Moved frame.
                            break;
                        }
                    }

                    // A leftward or too-vertical move clears xmove and eases the panel 20% of its
                    // offset back toward 0 each frame, so an x of 100 becomes 80.
                    xmove = 0;
					GetComponent<RectTransform>().anchoredPosition += new Vector2(-GetComponent<RectTransform>().anchoredPosition.x*0.2f, 0);


                    break;

                // Ended falls through to Canceled, so both release cases are handled the same way.
                case TouchPhase.Ended:

                    
                case TouchPhase.Canceled:
                    
                    // Releasing closes the panel through hideStart only when vertical travel is
                    // under 0.3 inch and rightward travel is over 0.25 inch; otherwise the panel
                    // tweens back to x 0 in 0.15 s.
                    if (ymove < 0.3f)
                    {
                        if (xmove > 0.25f)
                        {
                            hideStart();

                        }
                        else
                        {
							LeanTween.move(this.gameObject.GetComponent<RectTransform>(), new Vector2(0, 0), 0.15f);

                        }

                    }
                    else
                    {
						LeanTween.move(this.gameObject.GetComponent<RectTransform>(),new Vector2(0,0) , 0.15f);
                    }

                    break;

            }


        }
    }





	/// <summary>
	/// parentObj is the panel this one covers; when it is null, show and hide move only this panel
	/// and send no messages.
	/// </summary>
	public void setParent(GameObject p){
		parentObj = p;
	}

	//負荷が高いと思われるので、同時にアニメはしない方が良い

	public void show(){show(true);}

	/// <summary>
	/// Ignored while a transition is running; it sets transitLock and uibaseON until the tween
	/// ends, and se = false skips the enter sound.
	/// </summary>
	public void show(bool se){
        if(!GM.transitLock){
			GC = GameObject.Find("gameController").GetComponent<gameController>();
			mainController = GC.mainController;
            inputController = mainController.frontCanvas.transform.Find("inputController").GetComponent<inputController>();
			GM.uibaseON = true;
			this.gameObject.SetActive(true);
	        GM.transitLock = true;

	        // Placing the panel at the right screen edge first makes the tween to 0 slide it in,
	        // while the parent slides out to the left over the same 0.2 s.
	        GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.ScreenWidth,0); 

			if(parentObj!=null)LeanTween.move(parentObj.GetComponent<RectTransform>(), new Vector3(GM.ScreenWidth*-1f, 0, 0), 0.2f);

			//解説
			LeanTween.move(this.gameObject.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f).setOnComplete(showEnd);// do something on complete


	        if(se)GC.PlaySE(SEType.Enter);
		}

    }

    /// <summary>
    /// Called when the show tween completes; the parent is notified before it is deactivated, and
    /// showDone runs last.
    /// </summary>
    public void showEnd()
    {
        GM.transitLock = false;
		if(parentObj!=null){
			parentObj.SendMessage("childShowEnd");
			parentObj.gameObject.SetActive(false);
		}

            showDone();

    }


    /// <summary>
    /// Empty hooks for subclasses to override; the child* methods run when a panel opened over this
    /// one sends them by SendMessage.
    /// </summary>
    public virtual void showDone(){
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

    public virtual void hideStart()
    {

    }

    /// <summary>
    /// Needs GC and mainController, which show assigns; it reactivates the parent and sends
    /// childHideStart as the tweens start, and closes the help view at once.
    /// </summary>
    public void hide()
    {
        //解説
        if(!GM.transitLock){

			GC.PlaySE(SEType.Back);
			GM.transitLock = true;

			if(parentObj!=null)LeanTween.move(parentObj.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.2f);


			LeanTween.move(this.gameObject.GetComponent<RectTransform>(), new Vector3(GM.ScreenWidth, 0, 0), 0.2f).setOnComplete(hideEnd);// do something on complete

			if(parentObj!=null){
				parentObj.gameObject.SetActive(true);
				parentObj.SendMessage("childHideStart");
			}

            mainController.helpView.hideImmediately();
        }
    }


    /// <summary>
    /// Runs when the hide tween completes; the flags are cleared before the parent's childHideEnd
    /// and hideDone run, so these can start a new transition.
    /// </summary>
    public void hideEnd()
    {
        
        
        this.gameObject.SetActive(false);
        GM.uibaseON = false;
        GM.transitLock = false;


		if(parentObj!=null)parentObj.SendMessage("childHideEnd");
        hideDone();

    }

    public virtual void hideDone()
    {

    }


}
