/*
 * Shows the most recent log messages, newest first, in the left half of the screen. It listens to
 * Unity's log event between Start and OnDestroy and keeps only each message's text and type.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnGUIConsole : MonoBehaviour {
    struct log {
        public string condition;
        public LogType type;
    }

    private List<log> logs = new List<log>();

    private void Start() {
        Application.logMessageReceived += Application_logMessageReceived;
    }

    private void OnDestroy() {
        Application.logMessageReceived -= Application_logMessageReceived;
    }

    private void Application_logMessageReceived(string condition, string stackTrace, LogType type) {
        logs.Insert(0, new log { condition = condition, type = type });

        // Trims the list to the newest 20 entries after each insert.
        for(int i = logs.Count - 1; i >= 20; i--) {
            logs.RemoveAt(i);
        }
    }

    private void OnGUI() {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width * 0.5f, Screen.height), GUI.skin.box);

        foreach(log log in logs) {
            // Asserts show white, errors red, and logs, warnings and exceptions yellow.
            GUI.color = log.type == LogType.Assert ? Color.white : log.type == LogType.Error ? Color.red : Color.yellow;

            GUILayout.Label(log.condition);
        }

        GUILayout.EndArea();
    }
}
