// The example host: it plays the engine's part for the scripts in src/, on the stand-ins in stubs/.
// It adds the scenes of the build, wired as the inspector would, and boots scene 0. Then each line of
// standard input is one frame with the words on it held (up, down, left, right, confirm, pause),
// followed by one frame with them released; a blank line is one idle frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameTime = 1f / 60f;
    public const string StartSceneName = "Game";

    static readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>
    {
        ["up"] = InputAction.Up1,
        ["down"] = InputAction.Down1,
        ["left"] = InputAction.Left1,
        ["right"] = InputAction.Right1,
        ["confirm"] = InputAction.Confirm1,
        ["pause"] = InputAction.Pause1,
    };

    static GameObject shownSelection;

    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        AddScenesToBuild();
        SceneManager.LoadScene(0);
        Frame();
        for (string line; !quit && (line = Console.ReadLine()) != null;)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Frame(words);
            if (words.Length > 0 && !quit)
            {
                Frame();
            }
        }
    }

    /// <summary>
    /// Each scene's fields are set in its build, before the load wakes and enables it.
    /// </summary>
    public static void AddScenesToBuild()
    {
        SceneManager.AddToBuild("Boot", () => new GameObject("Initialize").AddComponent<InitializeScene>());
        SceneManager.AddToBuild("MainMenu", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var buttons = new[] { "Start", "Settings", "Quit", "Twitter", "Discord" }
                .Select(name => new GameObject(name).AddComponent<Button>()).ToArray();
            var buttonList = new GameObject("MainMenuButtons").AddComponent<ButtonList>();
            buttonList.buttons.AddRange(buttons);
            var view = new GameObject("MainMenuView").AddComponent<GalnefenMainMenuView>();
            view.buttonList = buttonList;
            view.startButton = buttons[0];
            view.settingsButton = buttons[1];
            view.quitButton = buttons[2];
            view.twitterButton = buttons[3];
            view.discordButton = buttons[4];
            var controller = new GameObject("MainMenuController").AddComponent<GalnefenMainMenuViewController>();
            controller.view = view;
            controller.startSceneName = StartSceneName;
        });
        SceneManager.AddToBuild(StartSceneName, () => new GameObject("Rotato").AddComponent<Rotato>());
    }

    /// <summary>
    /// One frame with the words' actions held, then what the player sees of it.
    /// </summary>
    public static void Frame(params string[] words)
    {
        ReInput.players.GetPlayer(0).SetHeld(words.Where(actions.ContainsKey).Select(word => (int)actions[word]));
        Engine.Frame(FrameTime);

        GameObject selection = EventSystem.current?.currentSelectedGameObject;
        if (selection != shownSelection)
        {
            shownSelection = selection;
            Console.WriteLine($"Selected: {selection?.name ?? "none"}");
        }
        Rotato rotato = UnityEngine.Object.FindObjectOfType<Rotato>();
        if (rotato != null)
        {
            Console.WriteLine($"Rotation: {rotato.transform.rotation}");
        }
    }
}
