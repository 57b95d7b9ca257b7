/*
 * Runs the example's scenes through Program.Frame the way the host does, one test per job of the
 * main menu and the game. The static constructor adds the scenes once; each test's instance
 * constructor reloads scene 0, so every test begins in a fresh main menu with no list focused.
 * Press, Output and Selected turn words into frames, capture console text and read the selected
 * object's name, and ButtonListTests imports Press and Output.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in and the scripts keep their state in statics, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game as the example runs it: its scenes of the build, then frames of held input.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Runs once before first use, so Boot, MainMenu and Game are added a single time at build
    /// indices 0, 1 and 2.
    /// </summary>
    static JobTests() => Program.AddScenesToBuild();

    public JobTests()
    {
        // This idle frame carries out any load the previous test left pending and releases its
        // input, so the load of scene 0 below starts with nothing held.
        Program.Frame();
        SceneManager.LoadScene(0);
        // Within this one frame Boot loads and then MainMenu, as the boot test checks.
        Program.Frame();
    }

    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Null when no EventSystem is enabled or nothing is selected.
    /// </summary>
    static string Selected => EventSystem.current?.currentSelectedGameObject?.name;

    /// <summary>
    /// Each word is one press: a frame with it held, then a frame with it released.
    /// </summary>
    internal static void Press(params string[] words)
    {
        foreach (string word in words)
        {
            // The release frame makes a repeated word a new press; two held frames in a row would
            // not be a button down again.
            Program.Frame(word);
            Program.Frame();
        }
    }

    internal static string Output(Action run)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            // Restored in finally so a failing run leaves the console as it was.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Degrees between two rotations.
    /// </summary>
    static float Angle(Quaternion a, Quaternion b) =>
        MathF.Acos(Math.Min(1f, Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w))) * 360f / MathF.PI;

    [Fact]
    public void Boot_LoadsTheMainMenuOnItsFirstFrame()
    {
        string output = Output(() =>
        {
            SceneManager.LoadScene(0);
            // The load asked for before the frame runs at its start, and MainMenu is loaded by the
            // frame's end, so the two lines are adjacent.
            Program.Frame();
        });

        Assert.Contains($"Scene loaded: Boot{Environment.NewLine}Scene loaded: MainMenu", output);
        Assert.Null(Find<InitializeScene>());
        Assert.NotNull(Find<GalnefenMainMenuView>());
    }

    [Fact]
    public void MenuFocus_FirstPressFocusesTheFirstButtonWithoutMoving()
    {
        ButtonList menu = Find<ButtonList>();
        // After the load the menu awaits focus but holds none.
        Assert.Same(menu, ButtonList.pendingFocusList);
        Assert.False(menu.isFocused);

        Press("down");

        Assert.True(menu.isFocused);
        Assert.Equal("Start", Selected);
    }

    [Fact]
    public void MenuMoves_WrapAtTheEnds_AndPauseDropsFocusUntilTheNextPress()
    {
        ButtonList menu = Find<ButtonList>();
        // The first down only focuses Start and the second moves to Settings; then up returns to
        // Start and up again wraps to Discord, the last of five.
        Press("down", "down");
        Assert.Equal("Settings", Selected);
        Press("up", "up");
        Assert.Equal("Discord", Selected);
        Press("down");
        Assert.Equal("Start", Selected);

        // MainMenuButtons is the list's object name, printed when it loses focus.
        string output = Output(() => Press("pause"));
        Assert.Contains("MainMenuButtons Lost Focus", output);
        Assert.False(menu.isFocused);
        Assert.Null(Selected);

        // Focus comes back on Start without moving.
        Press("down");
        Assert.True(menu.isFocused);
        Assert.Equal("Start", Selected);
    }

    [Fact]
    public void Start_LoadsTheGameScene()
    {
        // The first confirm focuses Start, the second clicks it, and the controller loads its
        // start scene.
        Press("confirm", "confirm");

        Assert.NotNull(Find<Rotato>());
        Assert.Null(Find<ButtonList>());
    }

    [Fact]
    public void Settings_ReachesTheController()
    {
        var view = Find<GalnefenMainMenuView>();
        var controller = Find<GalnefenMainMenuViewController>();
        // Checks that the controller's own OnClickSettings is subscribed to the view's event, not
        // only that something is.
        Assert.Contains(view.onClickSettings.GetInvocationList(),
            call => call.Target == controller && call.Method.Name == nameof(controller.OnClickSettings));
        bool clicked = false;
        view.onClickSettings += () => clicked = true;

        // Focus on Start, move to Settings, click; the menu stays loaded.
        Press("down", "down", "confirm");

        Assert.True(clicked);
        Assert.NotNull(Find<ButtonList>());
    }

    [Fact]
    public void Quit_LogsAndEndsTheProgram()
    {
        // The first down focuses Start, the next two move to Settings then Quit, and confirm
        // clicks it; the quitting event stops Main's loop, so the last line is never read.
        var input = new StringReader("down\ndown\ndown\nconfirm\ndown\n");
        Console.SetIn(input);

        // Main adds the three scenes again; LoadScene(0) and lookups by name still reach the first
        // copies.
        string[] output = Output(Program.Main).Split(Environment.NewLine);

        Assert.Contains("Quit", output);
        Assert.Contains("Application.Quit", output);
        Assert.Equal("down\n", input.ReadToEnd());
    }

    [Fact]
    public void SocialLinks_OpenTheControllersUrls()
    {
        // Focus on Start and wrap up to Discord; after its click, the next up refocuses on Discord
        // and the one after moves to Twitter.
        Press("up", "up", "confirm");
        Assert.Equal("http://studio.example/discord", Application.openedURLs.Last());

        Press("up", "up", "confirm");
        Assert.Equal("http://studio.example/twitter", Application.openedURLs.Last());
    }

    [Fact]
    public void Game_TumblesSteersAndPausesToTheMenu()
    {
        Press("confirm", "confirm");
        Rotato rotato = Find<Rotato>();
        Quaternion before = rotato.transform.rotation;

        // One idle frame turns it by more than 0.001 and under 1 degree.
        Program.Frame();
        Assert.InRange(Angle(before, rotato.transform.rotation), 0.001f, 1f);
        foreach (string direction in new[] { "up", "down", "left", "right" })
        {
            before = rotato.transform.rotation;
            Program.Frame(direction);
            // addSpeed * rotSpeed degrees a second, give or take the idle tumble of under 0.3 a frame.
            Assert.InRange(Angle(before, rotato.transform.rotation), 1.3f, 2.1f);
            // Released so the next direction is a new press.
            Program.Frame();
        }

        // Pause in the game returns to the main menu, where the first press focuses its list.
        Press("pause");
        ButtonList menu = Find<ButtonList>();
        Assert.NotNull(menu);
        Press("down");
        Assert.True(menu.isFocused);
    }
}
