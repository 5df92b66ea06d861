/*
 * Scatters grass patches at random points on a width-by-depth rectangle centred on this object,
 * all parented under one child named Grass. Awake places grassPatchNumber patches. While the game
 * manager reports Growing, Update runs a timer down at the manager's growthFactor rate and adds
 * one to three patches whenever it expires. Each patch's Grass component gets this manager as
 * owner plus random scale and maximum size values. GetExpression picks a random face sprite,
 * drawing from the panic set only in the Panic state.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class GrassManager : MonoBehaviour
{
    public List<GameObject> grassPrefabs;
    public int grassPatchNumber = 5;
    public float width = 5f;
    public float depth = 3f;

    private GameObject parent;

    private void Awake()
    {
        GenerateGrass();
    }

    // Update is called once per frame
    void Update()
    {
        if (SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState == Systems.GameManager.GrassState.Growing)
        {
            // A growthFactor of 0 freezes spawning, while at 1 the timer runs in real time.
            timeToNextGrassSpawn -= SingletonBehaviour<Systems.GameManager>.Instance.growthFactor *  Time.deltaTime;
            if (timeToNextGrassSpawn < 0)
            {
                // The bound is redrawn on every check and Random.Range excludes 4, so the first
                // patch is always made and at most three are.
                for (int i =0; i < Random.Range(1, 4); i++)
                {
                    GeneratePatch();                    
                }
                // The next wait is maxGrassSpawnTime plus or minus 10%, for example 0.36 to 0.44
                // with the default 0.4.
                timeToNextGrassSpawn = Random.Range(maxGrassSpawnTime * 0.9f, maxGrassSpawnTime * 1.1f);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < 3000; i++)
        {
            // Draws fresh random points on every repaint to show the spawn rectangle in the
            // editor.
            Vector3 endPos = -new Vector3(width / 2, 0, depth / 2) + transform.position + new Vector3(Random.Range(0, width), 0, Random.Range(0, depth));
            Gizmos.DrawLine(endPos, endPos + Vector3.up * 0.1f);
        }
    }

    void GenerateGrass()
    {
        // Replaces any earlier set of patches.
        if (parent)
        {
            Destroy(parent);
        }        
        parent = new GameObject("Grass");
        parent.transform.parent = transform;

        for (int i = 0; i < grassPatchNumber; i++)
        {
            GeneratePatch();
        }
    }

    void GeneratePatch()
    {
        GameObject patch = Instantiate(grassPrefabs[Random.Range(0, grassPrefabs.Count)]);
        patch.transform.parent = parent.transform;

        // Subtracting half the width and depth centres the rectangle, so the defaults 5 by 3 give
        // x within ±2.5 and z within ±1.5 of this object.
        Vector3 endPos = -new Vector3(width / 2, 0, depth / 2) + transform.position + new Vector3(Random.Range(0f, width), 0, Random.Range(0f, depth));
        patch.transform.position = endPos;
        patch.GetComponent<Grass>().owner = this;

        patch.GetComponent<Grass>().scale = Random.Range(0.25f, 0.4f);

        patch.transform.localScale = patch.GetComponent<Grass>().scale * Vector3.one;

        patch.GetComponent<Grass>().maxGrassSize = Random.Range(0.8f, 1f);
    }


    public List<Sprite> panicExpressions;
    public List<Sprite> growingExpressions;

    private float timeToNextGrassSpawn;
    public float maxGrassSpawnTime = 0.4f;

    public Sprite GetExpression()
    {
        if(SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState != Systems.GameManager.GrassState.Panic)
        {
            return growingExpressions[Random.Range(0, growingExpressions.Count)];
        }
        return panicExpressions[Random.Range(0, panicExpressions.Count)];
    }
}
