/*
 * Shows a running on-screen log. Each message received through Application.logMessageReceived is
 * appended with its stack trace and type and drawn with IMGUI, along with buttons to clear it and
 * to change the text colour.
 */
using UnityEngine;

public class Log : MonoBehaviour {

	private string logText;
	private int color;
	private Color[] colors = new Color[5]{Color.black, Color.white, Color.yellow, Color.red, Color.blue};

	private void OnGUI() {
		GUI.color = colors [color];
		GUILayout.Label ("\n\n" + logText);
		if (GUI.Button (new Rect (50, 10, 50, 30), "CLear"))
			logText = string.Empty;
		if (GUI.Button (new Rect (150, 10, 50, 30), "Color"))
			color = (color + 1) % colors.Length;
	}

	private void Awake() {
		Application.logMessageReceived += Application_logMessageReceived;
	}

	private void OnDestroy() {
		// The handler is removed so that the event no longer calls into a destroyed object.
		Application.logMessageReceived -= Application_logMessageReceived;
	}

	void Application_logMessageReceived (string condition, string stackTrace, LogType type) {
		logText += "\no - " + string.Format ("{0}, {1}, {2}", condition, stackTrace, type);
	}
}
