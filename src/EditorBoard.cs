/*
 * Implements IBoard by reading and writing GUIUtility.systemCopyBuffer, the system clipboard as
 * Unity exposes it.
 */
using UnityEngine;

internal class EditorBoard : IBoard {
	public void SetText(string str) {
        UnityEngine.GUIUtility.systemCopyBuffer = str;
	}
	public string GetText() {
		return UnityEngine.GUIUtility.systemCopyBuffer;
	}

}
