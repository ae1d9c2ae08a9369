using System;
using System.Collections.Generic;
using UnityEngine;
using VM;

namespace PC.Audio
{
    /// <summary>
    /// Plays the menu's sounds when their event assets are raised; with no audio output, playing logs the sound.
    /// </summary>
    public class PCMainMenuAudioManager : MonoBehaviour
    {
        [SerializeField] private List<VMEventVoid> Sounds = new List<VMEventVoid>();
        private readonly List<Action> Players = new List<Action>();

        private void Awake()
        {
            foreach (VMEventVoid sound in Sounds)
            {
                Players.Add(() => Debug.Log("Sound: " + sound.name));
                sound.Event += Players[Players.Count - 1];
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                Sounds[i].Event -= Players[i];
            }

            Players.Clear();
        }

        private void OnDestroy() => Dispose();
    }
}
