/*
 * Serializable stat template for a job. The constructor sets the 100% correction defaults and the
 * player timing values, and Clone produces per-use copies.
 */
using UnityEngine;
using System;

[Serializable]
public class jobLibrary {

    public int objectID;

    public string name;
    public string description;
    public string image;

    public int hp;
    public int maxhp;
    public int attack;
    public int speed;
	public int defence;

    public int skill;

    public string skillDescription;
	public int itemArrow;
	public int itemBom;
	public int itemPotion;
	public int itemBloodPotion;
    public float moveSpeed;
    public float attackWaitBefore;
    public float attackWaitAfter;
    public int correctionCoin;
    public int correctionScore;
    public int correctionBlood;

    public Texture imageTexture;

    public jobLibrary(){
        objectID = 0;
        maxhp = hp = 100;
        attack = 10;//攻撃力の補正100%
        speed = 5;//移動速度はstateで現われる1に乗算、5でちょうど1になる設定
        defence = 100;//守備力補正100%
        moveSpeed = 0.15f;//player のみ使う
        attackWaitBefore = 0.1f;//攻撃の前の待ち時間 playerのみ
        attackWaitAfter = 0.1f;//攻撃の後の待ち時間 playerのみ
        correctionCoin = 100;//所持金の補正
        correctionScore = 100;//取得pointの補正
        correctionBlood = 100;//ブラッドの補正
    }

    //cloneはコピーに軽いけど、生成は重い
    public jobLibrary Clone() {
        maxhp = hp;
        return this.MemberwiseClone() as jobLibrary;
    }
}
