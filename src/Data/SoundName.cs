/*
 * Serializable holder for one name string that converts implicitly to and from string, so either
 * can be passed for the other.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class SoundName
    {
        public string Name;


        public static implicit operator SoundName(string value)
        {
            return new SoundName { Name = value };
        }


        public static implicit operator string(SoundName value)
        {
            return value.Name;
        }
    }
}
