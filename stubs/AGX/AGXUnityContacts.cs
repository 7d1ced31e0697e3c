// Stand-in for AGXUnity's contact callbacks: the host declares which components touch, and the simulation fires the
// matching OnContact listeners each step and OnSeparation once when a contact ends.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AGXUnity
{
    public struct ContactData
    {
        public ScriptComponent Component1;
        public ScriptComponent Component2;
    }

    public struct SeparationData
    {
        public ScriptComponent Component1;
        public ScriptComponent Component2;
    }

    public class ContactEventHandler
    {
        public delegate bool OnContactDelegate(ref ContactData contactData);
        public delegate void OnSeparationDelegate(SeparationData separationData);

        private readonly List<KeyValuePair<OnContactDelegate, ScriptComponent[]>> _contactListeners = new List<KeyValuePair<OnContactDelegate, ScriptComponent[]>>();
        private readonly List<KeyValuePair<OnSeparationDelegate, ScriptComponent[]>> _separationListeners = new List<KeyValuePair<OnSeparationDelegate, ScriptComponent[]>>();
        private readonly List<KeyValuePair<ScriptComponent, ScriptComponent>> _contacts = new List<KeyValuePair<ScriptComponent, ScriptComponent>>();

        public void OnContact(OnContactDelegate onContact, params ScriptComponent[] components)
        {
            _contactListeners.Add(new KeyValuePair<OnContactDelegate, ScriptComponent[]>(onContact, components ?? new ScriptComponent[0]));
        }

        public void OnSeparation(OnSeparationDelegate onSeparation, params ScriptComponent[] components)
        {
            _separationListeners.Add(new KeyValuePair<OnSeparationDelegate, ScriptComponent[]>(onSeparation, components ?? new ScriptComponent[0]));
        }

        public int ListenerCount { get { return _contactListeners.Count + _separationListeners.Count; } }

        /// <summary>The host: the two components touch from now on (reported each step).</summary>
        public void AddContact(ScriptComponent component1, ScriptComponent component2)
        {
            _contacts.Add(new KeyValuePair<ScriptComponent, ScriptComponent>(component1, component2));
        }

        /// <summary>The host: the two components no longer touch (reported once).</summary>
        public void RemoveContact(ScriptComponent component1, ScriptComponent component2)
        {
            if (!_contacts.Remove(new KeyValuePair<ScriptComponent, ScriptComponent>(component1, component2))) return;
            var data = new SeparationData { Component1 = component1, Component2 = component2 };
            foreach (var listener in _separationListeners.ToList())
                if (listener.Value.Length == 0 || listener.Value.Contains(component1) || listener.Value.Contains(component2)) Fire(() => listener.Key(data));
        }

        internal void Step()
        {
            foreach (var contact in _contacts.ToList())
            {
                foreach (var listener in _contactListeners.ToList())
                {
                    var filter = listener.Value;
                    bool matches = filter.Length == 0
                        || (filter.Length == 1 ? filter.Contains(contact.Key) || filter.Contains(contact.Value) : filter.Contains(contact.Key) && filter.Contains(contact.Value));
                    if (!matches) continue;
                    var data = new ContactData { Component1 = contact.Key, Component2 = contact.Value };
                    // The listener's returned bool and any change it makes to data are dropped in
                    // this stub; in AGXUnity a true return writes the changed contact data back.
                    Fire(() => listener.Key(ref data));
                }
            }
        }

        private static void Fire(System.Action callback)
        {
            try { callback(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }
}
