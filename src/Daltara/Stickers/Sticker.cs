/*
 * A ScriptableObject describing one sticker (its frames, playback rate, repetitions and position),
 * which CopyFrom fills from another sticker.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Daltara.Stickers
{
    public class Sticker : ScriptableObject
    {
        public string Name;
        public int Repetitions;
        public int Index;
        public bool Sequence;
        public List<Texture2D> Frames;
        public int Fps = 15;

        /// <summary>
        /// Sets both the Unity object name and Name from the source, takes Index from i rather than
        /// the source, and shares the source's Frames list instead of duplicating it.
        /// </summary>
        public void CopyFrom(Sticker sticker, int i)
        {
            name = sticker.Name;
            Name = sticker.Name;
            Fps = sticker.Fps;
            Repetitions = sticker.Repetitions;
            Index = i;
            Sequence = sticker.Sequence;
            Frames = sticker.Frames;
        }
    }
}
