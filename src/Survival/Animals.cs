using UnityEngine;

namespace Survival
{
    /// <summary>
    /// The scene's animal spawn points, grouped by animal type. LocationController reads them in
    /// its Awake and then destroys the point objects.
    /// </summary>
    public class Animals : MonoBehaviour
    {
        public enum AnimalType
        {
            Wolf,
            Deer
        }

        public PointList[] pointLists;
    }

    /// <summary>
    /// A parent whose children are the spawn points of one animal type. Each child's name is a
    /// seven character prefix followed by the point's id, e.g. "Animal_12".
    /// </summary>
    [System.Serializable]
    public class PointList
    {
        public Transform parentOfPoints;
        public Animals.AnimalType type;
    }

    /// <summary>
    /// One spawn point and the state of the animal that belongs to it.
    /// </summary>
    public class AnimalPRMS
    {
        public int id;
        public Animals.AnimalType type;
        public Vector3 position;
        public bool enabled;
        public bool isDead;
        public float deathTimer;
        public float respawnTimer;
    }
}
