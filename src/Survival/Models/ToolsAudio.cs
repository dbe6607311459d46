/*
 * Serializable group of audio clips tied to one ToolsAudioState.
 */
using System;
using UnityEngine;

namespace Survival.Models {
    [Serializable]
    public class ToolsAudio {
        public ToolsAudioState AudioState;

        public AudioClip[] Clips;
    }
}
