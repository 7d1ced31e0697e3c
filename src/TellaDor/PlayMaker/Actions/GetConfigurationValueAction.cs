/*
 * Copies one configuration value, looked up by a fixed key, into an FSM string variable and
 * finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR Configuration")]
    public class GetConfigurationValueAction : BaseConfigurationAction
    {
        public string configurationKey;

        public FsmString storeConfigurationValueIn;

        public override void OnEnter()
        {
            string value;
            // The found flag is not checked, so a missing key stores whatever TryGetValue leaves
            // in value.
            this.Configuration.TryGetValue(configurationKey, out value);
            this.storeConfigurationValueIn.Value = value;
            Finish();
        }
    }
}
