// Stand-in for the engine's Animator (Mecanim) without clips: parameters, speed, and a current state on the
// "Base Layer" whose normalizedTime advances with time. There is no state machine asset, so a trigger moves
// straight to the state of the same name with its first letter upper-cased (trigger "goal" → state "Goal",
// "fastRun" → "FastRun"); IsName accepts that name and the trigger as written. Every state lasts 1 s.
// Animation events are not raised: a test or the player calls such a method itself, as the clip would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name, m_Alias;
        internal float m_Time;
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
        /// <summary>Deprecated in the engine: the full path hash, as there.</summary>
        public int nameHash { get { return fullPathHash; } }
        public int shortNameHash { get { return Animator.StringToHash(m_Name); } }
        public float normalizedTime { get { return m_Time; } }
        public float length { get { return Animator.StateLength; } }
        public bool IsName(string name)
        {
            return name == m_Name || name == "Base Layer." + m_Name || name == m_Alias || name == "Base Layer." + m_Alias;
        }
    }

    public class Animator : Behaviour
    {
        internal const float StateLength = 1f;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state = "", alias = "";
        [NonSerialized] float seconds, at = Time.time;
        float m_Speed = 1f;

        public float speed { get { return m_Speed; } set { Sync(); m_Speed = value; } }

        // Scene time as seen by Update (never behind the last sync: fixed steps read the physics clock).
        void Sync() { float now = Math.Max(at, Time.time); seconds += (now - at) * m_Speed; at = now; }

        // A trigger is consumed at once by the move to its state, so there is never one left to reset.
        public void SetTrigger(string name) { Play(char.ToUpperInvariant(name[0]) + name.Substring(1)); alias = name; }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Sync();
            state = alias = stateName;
            seconds = normalizedTime * StateLength;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            return new AnimatorStateInfo { m_Name = state, m_Alias = alias, m_Time = seconds / StateLength };
        }

        /// <summary>CRC-32 of the name, as the engine hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }
}
