// Stand-in for Rewired, the commercial input plug-in (on no registry): players whose actions are held
// or not in each frame as the host sets them, read back as buttons.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerList players { get; } = new PlayerList();

        public class PlayerList
        {
            readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!byId.TryGetValue(playerId, out Player player))
                {
                    byId[playerId] = player = new Player();
                }
                return player;
            }
        }
    }

    public class Player
    {
        const float RepeatInterval = 0.25f;

        HashSet<int> held = new HashSet<int>();
        HashSet<int> heldBefore = new HashSet<int>();
        readonly HashSet<int> repeating = new HashSet<int>();
        readonly Dictionary<int, float> nextRepeat = new Dictionary<int, float>();

        /// <summary>
        /// Host side, not Rewired's: the actions held in the frame about to run, at Time.time.
        /// </summary>
        public void SetHeld(IEnumerable<int> actionIds)
        {
            heldBefore = held;
            held = new HashSet<int>(actionIds);
            repeating.Clear();
            foreach (int actionId in held)
            {
                if (!heldBefore.Contains(actionId) || Time.time >= nextRepeat[actionId])
                {
                    repeating.Add(actionId);
                    nextRepeat[actionId] = Time.time + RepeatInterval;
                }
            }
        }

        public bool GetButton(int actionId) => held.Contains(actionId);

        public bool GetButtonDown(int actionId) => held.Contains(actionId) && !heldBefore.Contains(actionId);

        /// <summary>
        /// True on the press, then again each RepeatInterval while held.
        /// </summary>
        public bool GetButtonRepeating(int actionId) => repeating.Contains(actionId);
    }
}
