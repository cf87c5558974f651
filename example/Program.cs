// Plays Unity's part for GameLauncher: builds the scene, runs frames until Application.Quit, prints what the loading screen shows
// and takes typed commands: "back" (the back key), "click <object name>", "quit".
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Commands are read on a second thread, and the frame loop drains them between frames, so
        // the queue must take both threads at once.
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        // As a background thread, the ReadLine that blocks here does not keep the process alive
        // once Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Enqueue(line.Trim());
            }
        }) { IsBackground = true }.Start();

        GameObject root = Scene.Build();
        // The scene is built first so the launcher's lookups find its objects when it starts.
        new GameObject("Launcher").AddComponent<GameLauncher>();
        string shown = string.Empty;
        while (Application.RunFrame())
        {
            string command;
            // All commands typed since the last frame are handled before this frame's screen text
            // is read.
            while (commands.TryDequeue(out command))
            {
                if (command == "back")
                {
                    Input.PressKey(KeyCode.Escape);
                }
                else if (command == "quit")
                {
                    Application.Quit();
                }
                else if (command.StartsWith("click "))
                {
                    // Substring(6) drops the "click " prefix, so "click okBtn" looks up "okBtn".
                    // An unknown name does nothing.
                    GameObject target = GameObject.Find(command.Substring(6));
                    if (target != null)
                    {
                        target.SendMessage("OnClick");
                    }
                }
            }
            string now = describe(root);
            // A line is printed only when the screen changes, not on every 16 ms frame.
            if (now != shown)
            {
                shown = now;
                Console.WriteLine(now);
            }
            Thread.Sleep(16);
        }
    }

    private static string text(GameObject root, string path)
    {
        Transform t = root.transform.Find(path);
        // A missing or inactive label gives null, so describe leaves out parts that are hidden.
        return t != null && t.gameObject.activeInHierarchy ? t.GetComponent<UILabel>().text : null;
    }

    private static string describe(GameObject root)
    {
        if (root == null)
        {
            return "[loading window gone]";
        }
        // For example, a progress label "45%" with loading text "Downloading", no version and no
        // alert prints "[45%] Downloading".
        string line = "[" + text(root, "par/parBg/parTf") + "] " + text(root, "par/parBg/LoadingTextLable");
        if (text(root, "version") != null)
        {
            line += " | " + text(root, "version");
        }
        if (text(root, "Alert/Label") != null)
        {
            line += " | alert: " + text(root, "Alert/Label") + " [okBtn: " + text(root, "Alert/okBtn/Label") + "]";
            // The cancel button is added only while its label is active, so a one-button alert
            // shows okBtn alone.
            if (text(root, "Alert/cancelBtn/Label") != null)
            {
                line += " [cancelBtn: " + text(root, "Alert/cancelBtn/Label") + "]";
            }
        }
        return line;
    }
}
