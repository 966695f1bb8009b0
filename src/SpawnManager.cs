/*
 * Fills the level with characters around each camera waypoint and decides which items go into the
 * chest. Initialize loads the character prefabs from Resources/Characters. For each waypoint it
 * spawns a level-dependent number of characters; half of them, rounded down and at least one, drop
 * a real item. It then has one character or prefab per dropped item, plus a few extras, add an
 * unowned copy. Finally it sets the level's score threshold and raises the chest's change event
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// SINGLETON
/// </summary>

public class SpawnManager : Singleton<SpawnManager>
{
    private List<NPC> Npcs = new List<NPC>();
    [SerializeField] private Vector2 spawnOffsetMinMax = new Vector2(10, 10);
    private List<Transform> cameraWaypoints = new List<Transform>();
    [SerializeField] private Vector2 npcForAreaMinMax = new Vector2(4, 6);
    [SerializeField] private Vector2 collectableObjMinMax = new Vector2(0, 3);
    [SerializeField] private int stopIncreaseDifficultLevel = 6;
    public Transform removedObjects;

    // --------------------------------------------------------- MonoBehaviour
    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        Initialize();
    }

    // --------------------------------------------------------- PUBLIC METHODS

    public void Initialize()
    {
        // The waypoint list is shared with CameraController, which must exist in the scene.
        cameraWaypoints = FindObjectOfType<CameraController>().wayPoints;

        //Load Npc from Resources
        Npcs = Resources.LoadAll<NPC>("Characters").ToList();

        // This is used if extra NPC will spawn outside the camera view
        List<NPC> extraNpcPrefab = new List<NPC>();
        int totalNpcSpawnedWithLf = 0; //Start Score
        int spawnValue;

        int actualLevel = Singleton<LevelManager>.Instance.actualLevel;

        for (int i = 0; i < cameraWaypoints.Count; i++)
        {
            // Below stopIncreaseDifficultLevel the count rises with the level. From there on it
            // comes from npcForAreaMinMax, whose integer range excludes the top, so the defaults
            // give 4 or 5.
            if (actualLevel < stopIncreaseDifficultLevel)
            {
                // Random.Range with ints excludes the upper bound, so this gives actualLevel or
                // actualLevel + 1; for example, level 3 gives 3 or 4.
                spawnValue = UnityEngine.Random.Range(actualLevel, actualLevel + 2);
            }
            else
            {
                spawnValue = UnityEngine.Random.Range((int) npcForAreaMinMax.x, (int) npcForAreaMinMax.y);
            }

            // Number of npc into the camera with lfObject
            int totalNpcWithLf;
            // A single spawn still gets one character that drops an item.
            if (spawnValue == 1)
            {
                totalNpcWithLf = 1;
            }
            else
            {
                // Integer division runs before the float conversion, so halfSpawnValue is always whole
                // and the Random.Range branch is never reached. For example, 5 gives 2.
                float halfSpawnValue = spawnValue / 2;
                if (halfSpawnValue % 1 == 0)
                {
                    totalNpcWithLf = (int)halfSpawnValue;
                }
                else
                {
                    totalNpcWithLf = UnityEngine.Random.Range(Mathf.FloorToInt(halfSpawnValue), Mathf.CeilToInt(halfSpawnValue));

                }
            }

            for (int j = 0; j < totalNpcWithLf; j++)
            {
                NPC npc = SpawnRandomNPC(cameraWaypoints[i].position);
                // Each of these characters drops one item. Those still carrying items join the
                // pool for unowned copies.
                npc.LoseLfObject();

                if (npc.lfObjects.Count > 0)
                {
                    extraNpcPrefab.Add(npc);
                }
            }

            totalNpcSpawnedWithLf += totalNpcWithLf;

            // The remaining spawns keep all their items. For example, 5 spawns give 2 that drop
            // and 3 extra.
            int extraNpc = spawnValue - totalNpcWithLf;
            if (extraNpc > 0)
            {
                for (int j = 0; j < extraNpc; j++)
                {
                    extraNpcPrefab.Add(SpawnRandomNPC(cameraWaypoints[i].position));
                }
            }
        }


        // Adding at the mixture all the ncp collected into npcs
        foreach (NPC npc in extraNpcPrefab)
        {
            // After this, the pool holds the prefabs never spawned plus every spawned character
            // that still carries items.
            Npcs.Add(npc);
        }
        
        // The cast truncates a float from the inclusive range, so the defaults give 0, 1 or 2, and
        // 3 only when the range returns exactly its top.
        int collectableObj = (int)UnityEngine.Random.Range(collectableObjMinMax.x, collectableObjMinMax.y);
        int totalObjects = totalNpcSpawnedWithLf + collectableObj;

        for(int i = 0 ; i < totalObjects; i++)
        {
            // Each pick is removed from the pool, so no entry gives two copies. The pool must hold
            // at least totalObjects entries.
            int randomIndex = UnityEngine.Random.Range(0, Npcs.Count);
            Npcs[randomIndex].ChooseRandomLfObject();
            Npcs.RemoveAt(randomIndex);
        }

        // The threshold counts only the items that were really lost, not the extra copies.
        Singleton<LevelManager>.Instance.SetScoreLevel(totalNpcSpawnedWithLf);
        // Items were added without events, so one change event here updates listeners for the
        // whole batch.
        Singleton<LevelManager>.Instance.lfChest.InvokeChangeList();
    }

    public NPC SpawnRandomNPC(Vector3 center)
    {
        // Each spawned prefab is removed from the list, so a prefab spawns at most once, and total
        // spawns cannot exceed the number of prefabs.
        int RandomNpc = Random.Range(0, Npcs.Count);

        // The same min and max offset is used on both axes; the defaults of 10 and 10 always add
        // exactly 10. Height is fixed at 0.
        float x = center.x + UnityEngine.Random.Range(spawnOffsetMinMax.x, spawnOffsetMinMax.y);
        float z = center.z + UnityEngine.Random.Range(spawnOffsetMinMax.x, spawnOffsetMinMax.y);

        Vector3 spawnPosition = new Vector3(x, 0, z);
        NPC newNpc = Instantiate(Npcs[RandomNpc], spawnPosition, Quaternion.identity);
        Npcs.RemoveAt(RandomNpc);
        return newNpc;
    }
}
