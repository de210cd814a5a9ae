/*
 * One info row with condition, state and amount labels; UpdateUI disables its receive button once
 * received.
 */
using UnityEngine;
using UnityEngine.UI;

public class MidasMpInfoItem : MonoBehaviour
{
	public Color unenableColor;

	public Color enableColor;

	public Text labelCondition;

	public Text labelState;

	public Text labelSendNum;

	public Button buttonRecieve;

	public void UpdateUI(bool isRecieved)
	{
		buttonRecieve.interactable = !isRecieved;
	}
}
