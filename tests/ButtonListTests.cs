/*
 * Drives ButtonList through scenes built by Scene and the Press and Output helpers imported from
 * JobTests, checking selection, focus, clicks and list replacement through its public fields.
 * Scene loads a fresh scene holding an EventSystem and one list, lets each test adjust it before
 * anything wakes, marks it as the list awaiting focus and runs one idle frame. Each test then
 * reads selectedIndex, isFocused or the EventSystem's selection after whole presses, where the
 * first press on an unfocused list only focuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static JobTests;

/// <summary>
/// The rules of ButtonList as the menus use it: a list in a loaded scene with an EventSystem, pending
/// focus and driven by held input.
/// </summary>
public class ButtonListTests
{
    static ButtonList Scene(Action<ButtonList> setUp, params string[] buttonNames)
    {
        ButtonList list = null;
        // Engine.Load runs at once, not at a frame's end: the previous test's objects get
        // OnDisable and are dropped, which clears EventSystem.current before the new one is built.
        Engine.Load("ButtonListTest", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            list = new GameObject("List").AddComponent<ButtonList>();
            list.buttons.AddRange(buttonNames.Select(name => new GameObject(name).AddComponent<Button>()));
            // setUp runs while building, so its settings are in place before Awake and OnEnable; a
            // SetActive(false) here sends no OnDisable, and the load then never wakes that object.
            setUp?.Invoke(list);
            ButtonList.pendingFocusList = list;
        });
        // The idle frame holds nothing, so a test's first Press counts as a fresh button down.
        Program.Frame();
        return list;
    }

    [Fact]
    public void NextAndPrevious_SkipUnusableButtons_AndWrapOrStayAtTheEnds()
    {
        // Only B can be used: the wrapped scan keeps skipping and comes back to it.
        ButtonList list = Scene(l =>
        {
            l.buttons[0].interactable = false;
            l.buttons[2].interactable = false;
        }, "A", "B", "C");
        // The first down only focuses, landing on B, the first usable button; the next down and up
        // scan past C and A and return to B.
        Press("down");
        Assert.Equal(1, list.selectedIndex);
        Press("down");
        Assert.Equal(1, list.selectedIndex);
        Press("up");
        Assert.Equal(1, list.selectedIndex);

        list = Scene(l => l.buttons[1].gameObject.SetActive(false), "A", "B", "C");
        // Focus lands on A, the next down skips the inactive B to reach C, then down wraps to A
        // and up wraps back to C.
        Press("down", "down");
        Assert.Equal(2, list.selectedIndex);
        Press("down");
        Assert.Equal(0, list.selectedIndex);
        Press("up");
        Assert.Equal(2, list.selectedIndex);

        list = Scene(l => l.wrapSelection = false, "A", "B");
        // Without wrapping, the second up stays at 0 and the second down stays at 1.
        Press("up", "up");
        Assert.Equal(0, list.selectedIndex);
        Press("down", "down");
        Assert.Equal(1, list.selectedIndex);

        list = Scene(l => l.buttons.ForEach(button => button.interactable = false), "A", "B");
        // Focus reports through Debug.Log, so Output captures the console to check the message.
        string output = Output(() => list.Focus());
        Assert.Contains("ButtonList has no valid options!", output);
        Assert.False(list.isFocused);
        Assert.Null(ButtonList.focusedList);
    }

    [Fact]
    public void Focus_TakesItFromTheFocusedList()
    {
        ButtonList other = null;
        ButtonList list = Scene(l =>
        {
            other = new GameObject("Other").AddComponent<ButtonList>();
            other.buttons.Add(new GameObject("O").AddComponent<Button>());
        }, "A", "B");
        // Focuses list first, so other.Focus() has a focused list to take from.
        Press("down");

        other.Focus();
        Assert.False(list.isFocused);
        // LoseFocus on a list that no longer holds focus leaves focusedList with other.
        list.LoseFocus();
        Assert.Same(other, ButtonList.focusedList);
    }

    [Fact]
    public void Grid_PrefersTheSameRow_AndMovesFollowTheMap()
    {
        ButtonList list = Scene(l =>
        {
            l.axis = ButtonList.Axis.Grid;
            l.buttons[1].transform.position = new Vector3(10, 0, 0);
            l.buttons[2].transform.position = new Vector3(3, 2, 0);
            l.buttons[3].transform.position = new Vector3(0, -5, 0);
            // Built inside setUp, so the map sees the positions before the list wakes; Origin
            // stays at the default (0, 0, 0).
            l.BuildGridMap();
        }, "Origin", "SameRow", "NearerAbove", "Below");

        ButtonList.NavigationMap origin = list.gridMap[0];
        // SameRow is expected to the right even though NearerAbove at (3, 2) is closer and also to
        // the right, and -1 marks no neighbour on the left.
        Assert.Equal(new[] { 1, -1, 2, 3 }, new[] { origin.right.index, origin.left.index, origin.up.index, origin.down.index });

        Press("down");
        // With no left neighbour the selection stays on Origin.
        Press("left");
        Assert.Equal(0, list.selectedIndex);
        Press("right");
        Assert.Equal(1, list.selectedIndex);
        Press("left");
        Assert.Equal(0, list.selectedIndex);
        Press("up");
        Assert.Equal(2, list.selectedIndex);
        // From NearerAbove, down returns to Origin rather than Below.
        Press("down");
        Assert.Equal(0, list.selectedIndex);
    }

    [Fact]
    public void Confirm_ClicksTheSelectedButton_AndPauseDropsFocusOnlyWithoutConfirm()
    {
        ButtonList list = Scene(null, "A", "B");
        var focusedAtClicks = new List<bool>();
        ((Button)list.buttons[0]).onClick.AddListener(() => focusedAtClicks.Add(list.isFocused));

        // The first confirm only focuses, so no click is recorded.
        Press("confirm");
        Assert.True(list.isFocused);
        Assert.Empty(focusedAtClicks);

        // The listener sees isFocused false, so focus is dropped before onClick runs.
        Press("confirm");
        Assert.Equal(new[] { false }, focusedAtClicks);
        Assert.False(list.isFocused);

        list.loseFocusOnConfirm = false;
        // Refocuses without clicking; the next frame holds confirm and pause together, which
        // clicks while focused and keeps focus.
        Press("confirm");
        Program.Frame("confirm", "pause");
        Program.Frame();
        Assert.Equal(new[] { false, true }, focusedAtClicks);
        Assert.True(list.isFocused);

        Press("pause");
        Assert.False(list.isFocused);
    }

    [Fact]
    public void ReplaceFullList_SelectsTheKeptPosition_AndAnEmptyListLosesFocus()
    {
        ButtonList list = Scene(null, "A", "B", "C", "D", "E");
        // Focus lands on A, then up wraps to E, index 4.
        Press("up", "up");
        int changes = 0;
        list.onChangeFocus += () => changes++;
        List<Selectable> replacement = new[] { "X", "Y", "Z" }
            .Select(name => (Selectable)new GameObject(name).AddComponent<Button>()).ToList();

        list.ReplaceFullList(replacement);

        // Index 4 does not fit three buttons and comes down to the last, 2, selecting Z and
        // raising onChangeFocus once.
        Assert.Equal(2, list.selectedIndex);
        Assert.Same(replacement[2].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(1, changes);

        list.ReplaceFullList(new List<Selectable>());
        Assert.False(list.isFocused);
        Assert.Null(ButtonList.focusedList);

        // Unfocused without wrapping, the stored index is kept in the shorter list too.
        list = Scene(l => l.wrapSelection = false, "A", "B", "C", "D", "E");
        // Focus plus four moves reaches E, index 4, then pause drops focus; after cutting the list
        // to A, B and C, the next press refocuses on C.
        Press("down", "down", "down", "down", "down", "pause");
        list.ReplaceFullList(list.buttons.GetRange(0, 3));
        Press("down");
        Assert.Equal("C", EventSystem.current.currentSelectedGameObject.name);
    }
}
