/*
 * Holds the behavior type that Animal reads to decide whether to chase, flee or ignore the player.
 */
using UnityEngine;

namespace Survival
{
    [System.Serializable]
    public class AnimalCharacteristics
    {
        public enum BehaviorType
        {
            Aggressive,
            Defend,
            Survival,
            Afraid
        }

        public BehaviorType behavior;
        
    }
}
