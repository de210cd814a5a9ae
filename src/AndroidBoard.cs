/*
 * Implements IBoard for Android: SetText and GetText pass straight to static setText and getText
 * methods on a Java clipboard class.
 */
using UnityEngine;

internal class AndroidBoard : IBoard
{
	AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
	

	#region IBoard implementation

	public void SetText(string str)
	{
            // The logged message includes the full text being copied.
            Debug.Log("Set Text At AndroidBoard: " + str);
			this.cb.CallStatic("setText", new object[] { str });
	}

	public string GetText()
	{
		return this.cb.CallStatic<string>("getText");
	}
	#endregion
}
