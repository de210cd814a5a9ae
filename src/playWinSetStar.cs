/*
 * A star-rating window for one dungeon id. It reads the stored value through connectDB, lights
 * that many of the five star images, and lets the player pick a new count. On OK it writes the
 * count back and passes it to playDungeonListRef.sendStar.
 */
using UnityEngine;
using UnityEngine.UI;

public class playWinSetStar : _WINbase {
	public playDungeonList playDungeonListRef;
	private int star;
    private long id;
    private int DBstar;

	public void showStart(long id){
        this.id = id;
		mainController.IC.moveScene( -1 );

		//初期化
		for(int i = 0; i < 5;i++){
			transform.Find("infobox/s"+ i + "/on").GetComponent<Image>().enabled = false;
		}

		transform.Find("infobox/OK/tx").GetComponent<Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
		transform.Find("infobox/close/Text").GetComponent<Text>().text = GM.message[24];

        connectDB con = new connectDB();
        DBstar = con.getStar(id);

		for(int i = 0; i < getStar(); i++){
			transform.Find("infobox/s"+ i + "/on").GetComponent<Image>().enabled = true;
		}

		//controller
		changeController(getStar());

        con.close();

		// star stays 0 until a star is clicked, so pressing OK without a click writes nothing.
		star = 0;

		show();
	}

    public int getStar(){
        // The low 4 bits hold the count: a stored 0x13 gives 3.
        return DBstar & 0x0F;
    }

	void changeController(int st){
		//コントローラ
		st -= 1;
		if(st < 0){
			st = 4;
		}
	}

	public override void showDone(){
		sceneID = 19;
		mainController.IC.moveScene( 19 );
		mainController.IC.moveCursor( transform.Find("infobox/OK").GetComponent<controllerButton>() );
	}

	public void hideStart(){
		mainController.IC.moveScene( -1 );
		hide();
	}

	public override void hideDone(){
		mainController.IC.moveLastScene();
	}

	public void clickOKBtn(){
		if(star != 0){
            connectDB con = new connectDB();
            // Keeps bit 0x10 of the stored value and replaces the low bits: a stored 0x13 with 4
            // stars chosen writes 0x14.
            int starData = (DBstar & 0x10) | star;
            con.setStar(id, starData);
            con.close();
            playDungeonListRef.sendStar(star);
		}
		hide();
	}

	public void clickStar(int id){
		// clickStar(3) turns on s0 to s2 and turns off s3 and s4.
		for(int i = 0; i < id;i++){
			transform.Find("infobox/s"+ i + "/on").GetComponent<Image>().enabled = true;
		}
		for(int i = id; i < 5; i++){
			transform.Find("infobox/s"+ i + "/on").GetComponent<Image>().enabled = false;
		}
		star = id;

		changeController(star);
		mainController.IC.moveCursor();
	}
}
