// Stand-in for Rewired (the input library): players whose actions (by id) the host presses; the attribute that marks an action id.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ActionIdPropertyAttribute : Attribute
    {
        public ActionIdPropertyAttribute(Type type) { }
    }

    public class Player
    {
        private readonly HashSet<int> _down = new HashSet<int>();

        internal Player() { Host.FrameEnded += () => _down.Clear(); }

        public bool GetButtonDown(int actionId) { return _down.Contains(actionId); }

        /// <summary>The host: the action's button is pressed; GetButtonDown answers true until the end of the frame.</summary>
        public void Press(int actionId) { _down.Add(actionId); }
    }

    public class PlayerHelper
    {
        private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            Player player;
            if (!_players.TryGetValue(playerId, out player)) _players[playerId] = player = new Player();
            return player;
        }
    }

    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();
    }
}
