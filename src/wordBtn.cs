/*
 * A button helper for list entries. Each initialize variant stores an id and adds click listeners,
 * and each click forwards myid by SendMessage to an ancestor a fixed number of levels up, under a
 * method name such as clickWord, clickDelWord or clickTag. The receiver is found only by its depth
 * in the hierarchy, so changing a prefab's nesting changes which object gets the message.
 */
using UnityEngine;
using UnityEngine.UI;

public class wordBtn : MonoBehaviour {
	public int myid;

	void Start() {

	}

    public void initialize(int id){
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
			clickWord();
		});
		// Needs a child named del; playWinTag destroys that child only after this call.
		transform.Find("del").GetComponent<Button>().onClick.AddListener(() => {
			clickDel();
		});
		myid = id;
	}

	/// <summary>
	/// SendMessage calls the named method on every component of the target object, and with the
	/// default options it logs an error when none of them takes it.
	/// </summary>
	public void clickWord(){
		//button value を送る
		transform.parent.parent.parent.parent.gameObject.SendMessage( "clickWord",myid );
	}

	public void clickDel(){
		//button value を送る
		transform.parent.parent.parent.parent.gameObject.SendMessage( "clickDelWord",myid );
	}

	Transform _parentTransForm;

	public void initializeTag(int id, Transform parentTransForm){
		_parentTransForm = parentTransForm;
		
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
			clickTag();
		});
		myid = id;
	}

	public void clickTag(){
		//button value を送る
		if(GM.Landscape == 1){
			transform.parent.parent.parent.gameObject.SendMessage( "clickTag",myid );
		}else{
			if(_parentTransForm != null){
				_parentTransForm.gameObject.SendMessage( "clickTag",myid );
			}else{
				transform.parent.parent.parent.parent.parent.gameObject.SendMessage( "clickTag",myid );
			}
		}
	}

	public void initializeTagDetail(int id){
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
			clickTagDt();
		});
		myid = id;
	}

	public void clickTagDt(){
		//button value を送る
		transform.parent.parent.parent.parent.gameObject.SendMessage( "clickTag",myid );
	}

	public void favoritInit(int id){
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
			clickFav();
		});
		transform.Find("star").GetComponent<Button>().onClick.AddListener(() => {
			clickFavdel();
		});

		myid = id;
	}

	/// <summary>
	/// The favorite handlers target the ancestor three levels up, not four like the word handlers.
	/// </summary>
	public void clickFavdel(){
		//button value を送る
		transform.parent.parent.parent.gameObject.SendMessage( "removeFavorit",myid );
	}

	public void clickFav(){
		//button value を送る
		transform.parent.parent.parent.gameObject.SendMessage( "linkFavorit",myid );
	}

	public void initializeLanguageBtn(int id){
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
			clickLanguage();
		});
		myid = id;
	}

	public void clickLanguage(){
		// Sends clickServerLanguage with myid to the ancestor four levels up.
		transform.parent.parent.parent.parent.gameObject.SendMessage( "clickServerLanguage",myid );
	}

}
