/*
 * Makes a spawned character wander on the NavMesh and hand out the items it carries. Awake starts
 * MoveRandom, which loops over three steps: pick a random reachable point within range, play one
 * armature animation while walking there, then play the other while waiting a random delay.
 * walkingFirst swaps which animation is used for which step. LoseLfObject moves one real carried
 * item into the chest as owned, while ChooseRandomLfObject adds an unowned copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DragonBones;
using System;

public class NPC : MonoBehaviour
{
    [SerializeField] private float range = 5; //radius of sphere
    [SerializeField] private Vector2 minMaxDelayMovement = new Vector2(0, 1.25f);
    [SerializeField] private bool walkingFirst = true;
    private NavMeshAgent agent;
    private UnityArmatureComponent armature;
    public List<LfObjects> lfObjects = new List<LfObjects>();
    public string objectLostName;

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        armature = GetComponent<UnityArmatureComponent>();
        StartCoroutine(MoveRandom());
    }

    private void Update()
    {
        // Undoes any turning by the NavMeshAgent each frame, so the character keeps a fixed
        // facing.
        transform.rotation = Quaternion.identity;
    }

    // Update the destination
    IEnumerator MoveRandom()
    {
        // The first destination is set one frame after Awake.
        yield return null;
        while (true)
        {
            // Takes a random point inside a sphere of radius range and snaps it to the nearest
            // NavMesh point within 1 unit. If none is found, the old destination stays and the
            // loop waits on that.
            if (NavMesh.SamplePosition(transform.position + (UnityEngine.Random.insideUnitSphere * range), out var hit, 1f, NavMesh.AllAreas))
            {
                agent.destination = hit.position;
                if (walkingFirst)
                {
                    // The armature needs at least two animation names. Index 0 and index 1 are
                    // swapped between walking and waiting.
                    armature.animation.Stop(armature.animation.animationNames[1]);
                    armature.animation.Play(armature.animation.animationNames[0], -1);
                }
                else
                {
                    armature.animation.Stop(armature.animation.animationNames[0]);
                    armature.animation.Play(armature.animation.animationNames[1], -1);
                }
            }

            // Waits until the path is computed and the agent is within 0.5 units of it.
            yield return new WaitUntil(() => !agent.pathPending && agent.remainingDistance < 0.5f);
            // Float Random.Range includes both ends, so the defaults give a pause of 0 to 1.25 s.
            var delay = UnityEngine.Random.Range(minMaxDelayMovement.x, minMaxDelayMovement.y);
            
            if (walkingFirst)
            {
                armature.animation.Stop(armature.animation.animationNames[0]);
                armature.animation.Play(armature.animation.animationNames[1], -1);
            }
            else
            {
                armature.animation.Stop(armature.animation.animationNames[1]);
                armature.animation.Play(armature.animation.animationNames[0], -1);
            }
            
            yield return new WaitForSeconds(delay);
        }
    }

    public void LoseLfObject()
    {
        // The integer range excludes Count, so this picks any carried item. lfObjects must not be
        // empty.
        int randomIndex = UnityEngine.Random.Range(0, lfObjects.Count);
        lfObjects[randomIndex].transform.SetParent(Singleton<SpawnManager>.Instance.removedObjects);
        lfObjects[randomIndex].transform.localPosition = Vector3.zero;
        // An owned item scores pointGained when selected.
        lfObjects[randomIndex].hasOwnerSpawned = true;
        lfObjects[randomIndex].AddToChest();
        // The lost item's name is later used to strip that item from this character's banner copy.
        objectLostName = lfObjects[randomIndex].name;
        lfObjects.RemoveAt(randomIndex);
    }

    /// <summary>
    /// This instantiates a copy and leaves lfObjects as it is. The copy counts as unowned, so
    /// picking it costs points.
    /// </summary>
    public void ChooseRandomLfObject()
    {
        var randomIndex = UnityEngine.Random.Range(0, lfObjects.Count);
        var collectableObject =
            Instantiate(lfObjects[randomIndex], Singleton<SpawnManager>.Instance.removedObjects);
        collectableObject.transform.localPosition = Vector3.zero;
        collectableObject.hasOwnerSpawned = false;
        collectableObject.AddToChest();
    }

    /// <summary>
    /// Called by name only; destroys the whole character object.
    /// </summary>
    void OnReset()
    {
        Destroy(gameObject);
    }

    void OnMouseUp()
    {
    }
}
