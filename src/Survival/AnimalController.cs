using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survival
{
    [System.Serializable]
    public class AnimalData
    {
        public Animals.AnimalType type; // Тип животного
        public GameObject animalPrefab; // Ссылка на префаб животного
        
        public AnimationCurve animalTiming; // Кривая появления животных в зависимости от времении 
        [HideInInspector]
        public List<AnimalPair> animalInstances; // Сохранённые животные и их параметры
        [HideInInspector]
        public int animalCount; // Количество существующих животных
        public float removeTime, // Время заморозки после смерти
                    spawnTime; // Время перед респавном
        public float maxPlayerDistance = 80f;
    }

    public class AnimalPair
    {
        public AnimalPRMS parametrs;
        public Animal animal;
    }

    public class AnimalController : MonoBehaviour
    {
        public Level levelScript; // ссылка на скрипт уровня
        private bool isEnd; // Закончен ли уровень
        private List<AnimalPRMS> deadAnimals; // Мёртвые животные
        public AnimalData[] animalData; // Сохранённые данные животных

        private void Start()
        {
            isEnd = false;
            deadAnimals = new List<AnimalPRMS>();
            // создаём список животных
            for (int i = 0; i < animalData.Length; i++)
            {
                animalData[i].animalCount = 0;
                animalData[i].animalInstances = new List<AnimalPair>();
            }
            StartCoroutine(RunAnimals());
        }

        void FixedUpdate()
        {
            // Timers stop while the game is paused, just as RunAnimals only waits in that state.
            if (Game.Instance.state != Game.GameState.Game) return;
            if(deadAnimals.Count > 0)
            {
                List<AnimalPRMS> toRemove = new List<AnimalPRMS>();
                foreach(AnimalPRMS animal in deadAnimals)
                {
                    if (animal.deathTimer > 0)
                        animal.deathTimer -= Time.fixedDeltaTime;
                    else if (animal.respawnTimer > 0)
                        animal.respawnTimer -= Time.fixedDeltaTime;
                    else
                    {
                        // The entry goes back to live only after both timers run out, and this
                        // frees it for re-creation in RunAnimals.
                        animal.deathTimer = animal.respawnTimer = 0;
                        animal.isDead = false;
                        toRemove.Add(animal);
                    }
                }
                // Removal happens after the loop, because changing deadAnimals inside the foreach
                // would throw.
                foreach (AnimalPRMS animal in toRemove)
                    deadAnimals.Remove(animal);
            }
        }

        /// <summary>
        /// Основной цикл работы скрипта оптимизации 
        /// </summary>
        /// <returns></returns>
        public IEnumerator RunAnimals ()
        {
            int[] positions = new int[animalData.Length]; // Укзатели на места в массиве корутины 
            int index = 0; // индекс действующего животного
            // At least one AnimalData is needed, or this index throws.
            AnimalData iterator = animalData[index];
            int position = positions[index];

            while (!isEnd)
            {
                if (Game.Instance.state != Game.GameState.Game)
                {
                    yield return 0;
                    continue;
                }

                // если в списке есть животные нужного типа, то проверяем их
                if (iterator.animalInstances.Count > 0)
                {
                    // The index can be past the end after a RemoveAt on an earlier pass or when
                    // the list shrank, so it wraps to the start.
                    if (position >= iterator.animalInstances.Count)
                        position = 0;

                    // Если животное существует и сохранено находится в списке
                    if (iterator.animalInstances[position].animal != null)
                    {
                        float distance = Vector3.Distance(PlayerController.Instance.transform.position,
                                                  iterator.animalInstances[position].animal.transform.position);

                        // Скрываем животное, если мы от него достаточно далеко
                        if (iterator.animalInstances[position].animal.isHidded)
                        {
                            // Showing needs the player within maxPlayerDistance minus 10 and
                            // hiding needs beyond minus 5, so with 80 an animal between 70 and 75
                            // keeps its state and does not flicker.
                            if (distance < iterator.maxPlayerDistance - 10)
                                iterator.animalInstances[position].animal.Unhide();
                        }
                        else
                        {
                            if (distance > iterator.maxPlayerDistance - 5)
                                iterator.animalInstances[position].animal.Hide();
                        }
                        
                        bool toDestroy = false;
                        // Если животное мертво, обрабатываем его
                        if (iterator.animalInstances[position].animal.IsDead)
                        {
                            // Сохраняем животное в качестве мёртвого на несколько секунд и запускаем таймер появления если таймер не активен
                            if (!iterator.animalInstances[position].animal.deathCounted)
                            {
                                iterator.animalInstances[position].animal.deathCounted = true;
                                iterator.animalInstances[position].parametrs.isDead = true;
                                // The timers are set once on the first pass that sees the death,
                                // because the corpse's deathCounted flag stops later passes from
                                // resetting them, even after FixedUpdate has cleared isDead.
                                iterator.animalInstances[position].parametrs.deathTimer = iterator.removeTime;
                                iterator.animalInstances[position].parametrs.respawnTimer = iterator.spawnTime;

                                if(!deadAnimals.Contains(iterator.animalInstances[position].parametrs))
                                    deadAnimals.Add(iterator.animalInstances[position].parametrs);
                            }

                            // Если таймер таймер времени удаления трупа закончился, удаляем животное, удаляем объект и закрываем итерацию
                            if (iterator.animalInstances[position].parametrs.deathTimer <= 0)
                            {
                                toDestroy = true;
                            }
                        }

                        // Удаляем животное, если мы от него очень далеко либо слишком рано для данного времени суток
                        if(distance > iterator.maxPlayerDistance)
                        {
                            // The day fraction runs from 0 to 1 and picks the curve value, so a
                            // curve value of 0.5 with 8 stored entries allows Mathf.RoundToInt(4)
                            // = 4 live animals.
                            float time = levelScript.dayTimer / levelScript.dayLength;
                            int allowedAnimals = Mathf.RoundToInt(iterator.animalTiming.Evaluate(time) * iterator.animalInstances.Count);
                            // Removal uses a strict greater-than while creation uses
                            // greater-or-equal, so at exactly the allowed count nothing is created
                            // and nothing is removed.
                            if(iterator.animalCount > allowedAnimals)
                            {
                                toDestroy = true;
                            }
                        }

                        // При необходимости удаляем объект
                        bool needDestroy = toDestroy && !iterator.animalInstances[position].parametrs.enabled;
                        if (toDestroy)
                        {
                            // The count drops whenever an object is destroyed, for corpses too,
                            // which keeps animalCount equal to the number of live objects.
                            Destroy(iterator.animalInstances[position].animal.gameObject);
                            iterator.animalCount--;
                        }

                        // Удаляем параметры удалённого объекта
                        if (needDestroy)
                        {
                            iterator.animalInstances.RemoveAt(position);
                        }
                    }
                    else // если объекта не существует, создаём его
                    {
                        bool toCreate = true;
                        bool toRemove = false;
                        float playerDistance = Vector3.Distance(PlayerController.Instance.transform.position,
                                                  iterator.animalInstances[position].parametrs.position);

                        // Не создаём, если животное слишком далеко или же его не видно
                        if (playerDistance > iterator.maxPlayerDistance || Vector3.Dot(iterator.animalInstances[position].parametrs.position - PlayerController.Instance.transform.position, PlayerController.Instance.transform.forward) < -0.2f)
                        {
                            toCreate = false;
                        }

                        // Не создаём, если параметры не проинициализированы
                        if(!iterator.animalInstances[position].parametrs.enabled)
                        {
                            toCreate = false;
                            toRemove = true;
                        }
                        
                        // Не создаём, если животных и так слишком много для этого времени суток
                        if (toCreate)
                        {
                            float time = levelScript.dayTimer / levelScript.dayLength;
                            int allowedAnimals = Mathf.RoundToInt(iterator.animalTiming.Evaluate(time) * iterator.animalInstances.Count);
                            if(iterator.animalCount >= allowedAnimals)
                            {
                                toCreate = false;
                            }
                        }

                        // Не создаём, если таймер смерти/респавна ещё существует
                        if (iterator.animalInstances[position].parametrs.deathTimer > 0 || iterator.animalInstances[position].parametrs.respawnTimer > 0)
                        {
                            toCreate = false;
                        }

                        // Создаём при необходимости объект животного, передаём ему параметры создания и проигрываем анимацию спавна
                        if (toCreate)
                        {
                            // Создаём животное
                            iterator.animalInstances[position].animal = CreateAnAnimal(iterator, iterator.animalInstances[position].parametrs.position);
                            iterator.animalInstances[position].parametrs.isDead = false;
                            iterator.animalCount++;

                            // An animal spawned close to the hide range starts hidden so it does
                            // not appear and vanish on the next check.
                            if (playerDistance > iterator.maxPlayerDistance - 5)
                                iterator.animalInstances[position].animal.needHide = true;
                        }

                        // Удаляем параметры удалённого объекта
                        if (toRemove)
                        {
                            // After RemoveAt the same index holds the next entry, but the cursor
                            // still advances below, so that entry is skipped until the next round.
                            iterator.animalInstances.RemoveAt(position);
                        }
                    }
                }

                // Устанавливаем переменные цикла на нужные
                if (++positions[index] >= iterator.animalInstances.Count)
                    positions[index] = 0;
                if (++index >= animalData.Length)
                    index = 0;

                position = positions[index];
                iterator = animalData[index];

                yield return 0;
            }
        }

        // Создание животного
        public Animal CreateAnAnimal(AnimalData data, Vector3 pos)
        {
            GameObject animalObject = Instantiate(data.animalPrefab, pos, Quaternion.identity);
            Animal animal = animalObject.GetComponent<Animal>();
            return animal;
        }

    }
}
