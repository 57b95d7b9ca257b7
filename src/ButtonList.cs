/*
 * Keeps one list of UI Selectables at a time in control of input from Rewired player 0 and moves
 * the selection through it. The static focusedList holds that single list: Focus makes a list
 * focused and takes focus from any other, and LoseFocus releases it. While focused, Update reads
 * directions each frame and moves selectedIndex, either one step at a time through
 * GetNextButtonIndex or, in Grid mode, through the neighbour table that BuildGridMap builds from
 * button positions. An unfocused list that is pendingFocusList focuses itself on a confirm or
 * direction press. gridMap is read by selectedIndex, so in Grid mode BuildGridMap must run again
 * whenever buttons changes.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class ButtonList : MonoBehaviour
{
    public enum Axis
    {
        Horizontal,
        Vertical,
        Grid
    }

    public class NavigationMap
    {
        /// <summary>
        /// Holds the best neighbour found so far in one direction. Index -1 means there is none,
        /// and MaxValue in dist and delta lets any first candidate win.
        /// </summary>
        public class DirData
        {
            public int index = -1;
            public float dist = float.MaxValue;
            public float delta = float.MaxValue;

            public void Clear()
            {
                index = -1;
                dist = float.MaxValue;
                delta = float.MaxValue;
            }

            /// <summary>
            /// The offset across the direction decides first, and distance along it only breaks
            /// ties. A button 300 units right with delta 0 beats one 50 units right and 10 units
            /// up, which has delta 10.
            /// </summary>
            public bool IsCloser(float dist, float delta)
            {
                if (delta < this.delta)
                {
                    return true;
                }

                if (Mathf.Approximately(delta, this.delta))
                {
                    if (dist < this.dist)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public int index;
        public DirData left = new DirData();
        public DirData right = new DirData();
        public DirData up = new DirData();
        public DirData down = new DirData();
    }

    [Header("Behavior")]
    [Tooltip("Automatically use the Select action to click buttons")]
    public bool autoClick = true;
    /// <summary>
    /// Drops focus on a Pause press, but only in a frame where Confirm did not already click.
    /// </summary>
    public bool canManuallyLoseFocus = true;
    /// <summary>
    /// ClickSelectedButton releases focus before it invokes the click handler, so a handler can
    /// focus another list without going through Focus's already-focused error path.
    /// </summary>
    public bool loseFocusOnConfirm = true;
    /// <summary>
    /// Linear moves past either end jump to the other end; without this they stay at the end. Grid
    /// moves never use it.
    /// </summary>
    public bool wrapSelection = true;
    public Axis axis = Axis.Vertical;
    /// <summary>
    /// Gaining focus starts the search at index 0 instead of the last stored selectedIndex.
    /// </summary>
    public bool resetIndexOnFocus;

    public List<Selectable> buttons = new List<Selectable>();
    /// <summary>
    /// One NavigationMap per button in the same order. Only BuildGridMap rebuilds it.
    /// </summary>
    public List<NavigationMap> gridMap = new List<NavigationMap>();

    /// <summary>
    /// An unfocused list equal to this value focuses itself in Update when IsIntentionButtonDown is
    /// true.
    /// </summary>
    static public ButtonList pendingFocusList { get; set; }
    static public ButtonList focusedList { get; private set; }
    static public bool isAnythingFocused => focusedList != null;

    public bool isUnsafe { get; set; }

    public bool isFocused { get; private set; }
    public int selectedIndex { get; private set; }
    /// <summary>
    /// Returns null while unfocused, so callers get a button only from the list that has focus.
    /// </summary>
    public Selectable selectedButton
    {
        get
        {
            if (!isFocused)
            {
                return null;
            }
            return buttons[selectedIndex];
        }
    }
    public bool hasButtons => buttons.Count > 0;

    public System.Action onGainFocus;
    public System.Action onLoseFocus;
    public System.Action onChangeFocus;

    /// <summary>
    /// Focus sets this, and the next Update only clears it and returns. Input from the frame that
    /// gave focus is therefore not read again as a move or a click.
    /// </summary>
    public bool firstFrame { get; private set; }
    
    /// <summary>
    /// Shared by all lists and cleared on each Log call.
    /// </summary>
    static public StringBuilder logStringBuilder = new StringBuilder();

    /// <summary>
    /// selectIndex -1 keeps the stored selectedIndex, or 0 with resetIndexOnFocus. On a list that
    /// already has focus, only a value other than -1 does anything, and it is clamped to the list
    /// range. fireEvent false suppresses onGainFocus and onChangeFocus.
    /// </summary>
    public void Focus(int selectIndex = -1, bool fireEvent = true)
    {
        // Logged, and the old list loses focus so that only this one reacts to input.
        if (!isFocused && focusedList != null)
        {
            Debug.LogError($"ButtonList: Trying to focus on {name}, but {focusedList} is already selected", focusedList);
            focusedList.LoseFocus();
        }

        // An empty list never takes focus, even though any other focused list has already lost it
        // above.
        if (buttons.Count == 0)
        {
            Debug.LogError($"ButtonList has no valid options!", this);
            return;
        }

        if (!isFocused)
        {
            isFocused = true;
            focusedList = this;

            Log($"ButtonList: {name} Gains Focus");

            if (fireEvent)
            {
                onGainFocus?.Invoke();
            }

            if (resetIndexOnFocus) {
                selectedIndex = 0;
            }
            // Stepping back one and asking for the next usable button makes the search test the
            // stored index itself first. Stored index 2 becomes 1, then GetNextButtonIndex(1)
            // checks 2 and moves past inactive or non-interactable buttons.
            selectedIndex--;
            selectedIndex = GetNextButtonIndex(1);
            // No usable button: the stored index is put back and focus is given up again.
            if (selectedIndex < 0)
            {
                Debug.LogError($"ButtonList has no valid options!", this);
                selectedIndex = 0;
                LoseFocus(fireEvent);
                return;
            }

            firstFrame = true;
            // An explicit selectIndex skips the usability scan and is used as given.
            // forceSelection makes Select run even when the index has not changed.
            SelectButton(selectIndex != -1 ? selectIndex : selectedIndex, true, fireEvent);
        }
        else
        {
            if (selectIndex != -1)
            {
                SelectButton(Mathf.Clamp(selectIndex, 0, buttons.Count - 1), false, fireEvent);
            }
        }
    }

    /// <summary>
    /// IndexOf gives -1 for a button that is not in the list, and Focus treats -1 as no requested
    /// index.
    /// </summary>
    public void Focus(Button onButton)
    {
        Focus(buttons.IndexOf(onButton));
    }

    public void LoseFocus(bool fireEvent = true)
    {
        if (!isFocused)
        {
            return;
        }

        // The EventSystem selection is cleared only when it belongs to one of this list's buttons,
        // so a selection made elsewhere survives.
        if (EventSystem.current != null)
        {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem.currentSelectedGameObject != null &&
                buttons.Contains(eventSystem.currentSelectedGameObject.GetComponent<Selectable>()))
            {
                eventSystem.SetSelectedGameObject(null);
            }
        }

        isFocused = false;
        // focusedList always equals this while isFocused is true, because Focus sets both together
        // after making any other list lose focus.
        focusedList = null;

        Log($"ButtonList: {name} Lost Focus");

        if (fireEvent)
        {
            onLoseFocus?.Invoke();
        }
    }

    static public void LoseFocusAll()
    {
        if (focusedList != null)
        {
            focusedList.LoseFocus();
        }
    }

    /// <summary>
    /// A disabled list gives up focus, so focusedList does not keep pointing at it.
    /// </summary>
    void OnDisable()
    {
        LoseFocus();
    }

    void Update()
    {
        if (firstFrame)
        {
            firstFrame = false;
            return;
        }

        if (!isFocused)
        {
            bool canFocus = pendingFocusList == this;
            if (canFocus)
            {
                if (IsIntentionButtonDown())
                {
                    Focus();
                }
            }
        }
        else
        {
            var player = ReInput.players.GetPlayer(0);

            // Horizontal and vertical input are checked separately. A diagonal press can therefore
            // move twice in one frame, and the second step starts from the cell the first one
            // reached.
            if (axis == Axis.Grid)
            {
                if (buttons.Count != gridMap.Count)
                {
                    Debug.LogError("Grid Map was not rebuilt when button list changed!");
                }

                if (player.GetButtonRepeating((int)InputAction.Right1))
                {
                    var map = gridMap[selectedIndex];
                    // Index -1 means no active button lies that way, so the press is ignored. Grid
                    // moves never wrap.
                    if (map.right.index != -1)
                    {
                        SelectButton(map.right.index);
                    }
                }
                else if (player.GetButtonRepeating((int)InputAction.Left1))
                {
                    var map = gridMap[selectedIndex];
                    if (map.left.index != -1)
                    {
                        SelectButton(map.left.index);
                    }
                }

                if (player.GetButtonRepeating((int)InputAction.Up1))
                {
                    var map = gridMap[selectedIndex];
                    if (map.up.index != -1)
                    {
                        SelectButton(map.up.index);
                    }
                }
                else if (player.GetButtonRepeating((int)InputAction.Down1))
                {
                    var map = gridMap[selectedIndex];
                    if (map.down.index != -1)
                    {
                        SelectButton(map.down.index);
                    }
                }
            }
            else
            {
                // Vertical lists step forward with Down and back with Up; horizontal lists use
                // Right and Left.
                int nextAction = axis == Axis.Horizontal ? 
                    (int)InputAction.Right1 : (int)InputAction.Down1;

                int prevAction = axis == Axis.Horizontal ? 
                    (int)InputAction.Left1 : (int)InputAction.Up1;

                if (player.GetButtonRepeating(nextAction))
                {
                    SelectButton(GetNextButtonIndex(1));
                }
                else if (player.GetButtonRepeating(prevAction))
                {
                    SelectButton(GetNextButtonIndex(-1));
                }
            }

            // Confirm is checked before Pause, so pressing both in one frame only clicks.
            if (autoClick && player.GetButtonDown((int)InputAction.Confirm1))
            {
                ClickSelectedButton();
            }
            else if (canManuallyLoseFocus && player.GetButtonDown((int)InputAction.Pause1))
            {
                LoseFocus();
            }
        }
    }

    /// <summary>
    /// Ignores the request in the frame focus was just gained, the same guard Update uses.
    /// </summary>
    public void ClickSelectedButtonIfReady()
    {
        if (!firstFrame)
        {
            ClickSelectedButton();
        }
    }

    /// <summary>
    /// Only a Button is clicked; any other Selectable does nothing here. Nothing happens while
    /// unfocused, because selectedButton is then null.
    /// </summary>
    public void ClickSelectedButton()
    {
        if (selectedButton is Button button)
        {
            if (loseFocusOnConfirm)
            {
                LoseFocus();
            }
            button.onClick?.Invoke();
        }
    }

    /// <summary>
    /// Returns the index dir steps from selectedIndex, skipping buttons that are inactive in the
    /// hierarchy or not interactable. It returns selectedIndex unchanged when it reaches an end
    /// without wrapping or finds nothing usable. With 4 buttons, wrapping on, selectedIndex 3 and
    /// button 0 inactive, dir 1 gives 4, wraps to 0, skips it and returns 1.
    /// </summary>
    int GetNextButtonIndex(int dir)
    {
        if (dir == 0)
        {
            Debug.LogError($"ButtonList: Next Button Index Direction cannot be Zero", this);
        }

        int result = selectedIndex + dir;

        if (result < 0)
        {
            if (wrapSelection)
            {
                result = buttons.Count - 1;
            }
            else
            {
                return selectedIndex;
            }
        }
        else
        {
            if (result >= buttons.Count)
            {
                if (wrapSelection)
                {
                    result = 0;
                }
                else
                {
                    return selectedIndex;
                }
            }
        }

        // Wrapping past an end, the scan goes on skipping; a whole pass with no usable button
        // stays put.
        int scanned = 1;
        while (!buttons[result].gameObject.activeInHierarchy ||
            !buttons[result].interactable)
        {
            if (scanned++ == buttons.Count)
            {
                return selectedIndex;
            }
            result += dir;
            if (dir < 0 && result < 0)
            {
                if (wrapSelection)
                {
                    result = buttons.Count - 1;
                    continue;
                }
                return selectedIndex;
            }
            else
            {
                if (dir > 0 && result >= buttons.Count)
                {
                    if (wrapSelection)
                    {
                        result = 0;
                        continue;
                    }
                    return selectedIndex;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// index must lie within buttons, because it is not range-checked. Selectable.Select makes the
    /// button the EventSystem's selected object. Reselecting the current index is skipped unless
    /// forced.
    /// </summary>
    void SelectButton(int index, bool forceSelection = false, bool fireEvent = true)
    {
        if (index == selectedIndex && !forceSelection)
        {
            return;
        }

        selectedIndex = index;
        buttons[selectedIndex].Select();

        if (fireEvent)
        {
            onChangeFocus?.Invoke();
        }
    }

    /// <summary>
    /// Stores newList itself, not a copy, so later edits to it change this list. gridMap is left as
    /// it is, so a Grid list needs BuildGridMap afterwards.
    /// </summary>
    public void ReplaceFullList(List<Selectable> newList)
    {
        buttons = newList;
        // Keeps the cursor on the same position where possible, e.g. index 5 in a new list of
        // 3 becomes 2, also for an unfocused list's next Focus.
        selectedIndex = Mathf.Clamp(selectedIndex, 0, buttons.Count - 1);
        if (isFocused)
        {
            if (buttons.Count == 0)
            {
                LoseFocus();
                return;
            }
            SelectButton(selectedIndex, true, true);
        }
    }

    /// <summary>
    /// For each active button, picks in each of the four directions the active button that is most
    /// in line, using DirData.IsCloser. From (0,0), candidates at (100,5) and (60,40) both lie to
    /// the right with deltas 5 and 40, so right goes to the first even though it is farther. A
    /// button with the same x as the origin is never left or right of it, but can still be up or
    /// down.
    /// </summary>
    public void BuildGridMap()
    {
        // Entries are also made for inactive buttons, so gridMap stays aligned with buttons; those
        // entries keep -1 in every direction.
        gridMap = new List<NavigationMap>();

        for (int i = 0; i < buttons.Count; i++)
        {
            var map = new NavigationMap();
            map.index = i;

            gridMap.Add(map);
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            if (!buttons[i].gameObject.activeInHierarchy)
            {
                continue;
            }

            var map = gridMap[i];
            // Uses world positions reduced to x and y, so depth plays no part.
            Vector2 origin = buttons[i].transform.position;

            for (int j = 0; j < buttons.Count; j++)
            {
                if (i == j)
                {
                    continue;
                }

                if (!buttons[j].gameObject.activeInHierarchy)
                {
                    continue;
                }

                Vector2 target = buttons[j].transform.position;
                float deltaX = target.x - origin.x;
                float deltaXAbs = Mathf.Abs(deltaX);
                float deltaY = target.y - origin.y;
                float deltaYAbs = Mathf.Abs(deltaY);

                if (deltaXAbs == 0 && deltaYAbs == 0)
                {
                    Debug.LogError($"Trying to build grid with overlapping buttons: {buttons[i].name} / {buttons[j].name}");
                }

                //Check for right
                if (target.x > origin.x)
                {
                    if (map.right.IsCloser(deltaX, deltaYAbs))
                    {
                        map.right.dist = deltaX;
                        map.right.delta = deltaYAbs;
                        map.right.index = j;
                    }
                }
                //Check for left
                else if (target.x < origin.x)
                {
                    if (map.left.IsCloser(-deltaX, deltaYAbs))
                    {
                        map.left.dist = -deltaX;
                        map.left.delta = deltaYAbs;
                        map.left.index = j;
                    }
                }

                //Check for up
                if (target.y > origin.y)
                {
                    if (map.up.IsCloser(deltaY, deltaXAbs))
                    {
                        map.up.dist = deltaY;
                        map.up.delta = deltaXAbs;
                        map.up.index = j;
                    }
                }
                //Check for down
                else if (target.y < origin.y)
                {
                    if (map.down.IsCloser(-deltaY, deltaXAbs))
                    {
                        map.down.dist = -deltaY;
                        map.down.delta = deltaXAbs;
                        map.down.index = j;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts every focus-change message through here and adds the console filter tag as a second
    /// line.
    /// </summary>
    public void Log(string text)
    {
        logStringBuilder.Clear();
        logStringBuilder.Append(text);
        logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"Input\"}");
        //                                                  Console filter tag ^^^
        Debug.Log(logStringBuilder.ToString(), this);
    }

    /// <summary>
    /// True in the frame Confirm or any of the four directions is first pressed for player 0. Pause
    /// does not count.
    /// </summary>
    static public bool IsIntentionButtonDown()
    {
        var player = ReInput.players.GetPlayer(0);
        return player.GetButtonDown((int)InputAction.Confirm1) ||
            player.GetButtonDown((int)InputAction.Up1) ||
            player.GetButtonDown((int)InputAction.Down1) ||
            player.GetButtonDown((int)InputAction.Left1) ||
            player.GetButtonDown((int)InputAction.Right1);
    }
}
