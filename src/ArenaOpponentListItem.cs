/*
 * One arena opponent row, holding ranking, avatar, name and reward widgets plus a challenge button
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaOpponentListItem : MonoBehaviour
{
	public Text ranking;

	public Image head;

	public Text username;

	public Text rankingReward;

	public GameObject btnChallenge;

	private BattleArenaPanel battleArenaPanel;

	public void ClickChallenge()
	{
	}

	public void ClickView()
	{
		_ = battleArenaPanel?.nowSelecting;
	}
}
