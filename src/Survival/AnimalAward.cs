/*
 * Loot entry: an item ID and an inclusive count range, rolled when the animal dies.
 */
using UnityEngine;

namespace Survival
{
    [System.Serializable]
    public class AnimalAward
    {
        public int ID;
        public int minCount;
        public int maxCount;
    }
}
