/*
 * Plain data for a dungeon group: display text, image, leaderboard, store IDs for iOS and Android,
 * player progress totals and a loaded texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class dungeonGroupList {
	public int id;
	public string name;
	public string image;
	public int count;
	public string leaderboardID;
	public string description;
	public string goodsID_iOS;
	public string goodsID_Android;
	public int highScore;
	public int clearedDungeon;
	public int totalBigcoins;
	public Texture imageTexture;
}
