/*
 * Writes the Google Play connection result into a UI text, and listens only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SA.Common.Pattern;

public class GooglePlayConnectionListener : MonoBehaviour 
{

	[SerializeField] private Text _text;

	private void OnEnable () {
		GooglePlayConnection.ActionConnectionResultReceived += ConnectionResultListener;
	}

	private void OnDisable() {
		GooglePlayConnection.ActionConnectionResultReceived -= ConnectionResultListener;
	}
	

	private void ConnectionResultListener(GooglePlayConnectionResult result) {
		// Unity's overloaded comparison also treats a destroyed Text as missing, not only an
		// unassigned one.
		if (_text == false){ return; }

		_text.text = result.IsSuccess ? "Connected!" : "Connection failed with code: " + result.code;
	}
}
