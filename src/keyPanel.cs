/*
 * Shows the pause panel with either its controller or its keyboard view and fades it in or out.
 * showPause initializes remap once, picks the view from the input controller's cotrollerMode, then
 * calls show.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;
using UnityEngine.UI;
public class keyPanel : MonoBehaviour {
    public gameController GC;
    CanvasGroup canvasGroup;
    public inputController inputController;
    public remap remap;
    // Use this for initialization
    void Start()
    {
    }
	
    public void showPause()
    {
        if (!remap.isInitialized)
        {
            remap.initialize();
        }
        if (inputController.cotrollerMode)
        {
            showCotroller();
        }
        else
        {
            showKeyboard();
        }

        show ();
    }

    public void showCotroller()
    {
        GC.playSE(70);

        inputController.moveCursor();
        
        // Without a connected controller the views are left as they were.
        if (remap.connectedController)
        {      
            transform.Find("controller").gameObject.SetActive(true);
            transform.Find("keyboard").gameObject.SetActive(false);
        }
    }

    public void showKeyboard()
    {
        GC.playSE(70);
        inputController.moveCursor();
        transform.Find("controller").gameObject.SetActive(false);
        transform.Find("keyboard").gameObject.SetActive(true);
        
    }

    public void show()
    {
        gameObject.SetActive(true);

        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0.0f;

        // Ignores time scale so the 0.15 s fade runs while the game is paused.
        LeanTween.value(gameObject, 0.0f, 1.0f, 0.15f).setIgnoreTimeScale(true).setOnUpdate(

            delegate (float val) {
                canvasGroup.alpha = val;
            }
       ).setOnComplete(showDone);
    }

    public void showDone() {
    }

    public void hide()
    {
        LeanTween.value(gameObject, canvasGroup.alpha, 0.0f, 0.15f).setIgnoreTimeScale(true).setOnUpdate(

          delegate (float val) {
              canvasGroup.alpha = val;
          }
     ).setOnComplete(hideDone);
        // Both views switch off at once while the fade continues; the object itself is deactivated
        // only when the fade ends, or straight away through hideImmidiate.
        transform.Find("controller").gameObject.SetActive(false);
        transform.Find("keyboard").gameObject.SetActive(false);
    }

    void hideDone()
    {
        gameObject.SetActive(false);
    }

    public void hideImmidiate()
    {
        hideDone();
    }
}
