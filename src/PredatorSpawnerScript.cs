/*
 * Spawns predators one level at a time and runs the fear meter that drives them off. On the game
 * manager's OnGrassPrePanic event it spawns the next prefab from allPredators at this object's
 * position and shows the fear slider at zero. During Panic the slider drains over time while
 * IncreaseFear fills it. When the slider reaches 1, IncreaseFear hides it, sends the predator away
 * and sets the grass to Calm. Once every prefab has been used, the next spawn reports game over.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class PredatorSpawnerScript : MonoBehaviour
{
    private GameObject currPredator = null;
    private static PredatorSpawnerScript _instance;
    /// <summary>
    /// Falls back to a scene search if read before Start has assigned it.
    /// </summary>
    public static PredatorSpawnerScript instance { 
        get {
            if (_instance == null) 
            { 
                _instance = FindObjectOfType<PredatorSpawnerScript>();
            }
            return _instance;
        }
    }

    public Slider fearSlider;
    public float fearScale = 1f;
    public float fearDownScale = 0.1f;

    public List<GameObject> allPredators;
    /// <summary>
    /// Index of the next prefab to spawn, which also scales how hard the current predator is to
    /// scare.
    /// </summary>
    int currentLevel = 0;
    void Start()
    {
        _instance = this;
        fearSlider.transform.parent.gameObject.SetActive(false);
        SingletonBehaviour<Systems.GameManager>.Instance.OnGrassPrePanic += SpawnPredator;
        // Both handlers run on every pre-panic event.
        SingletonBehaviour<Systems.GameManager>.Instance.OnGrassPrePanic += ShowFearUI;
    }

    private void Update()
    {
        if(SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState == Systems.GameManager.GrassState.Panic)
        {
            fearSlider.value -= Time.deltaTime * fearDownScale;
        }
    }

    private void ShowFearUI()
    {
        fearSlider.transform.parent.gameObject.SetActive(true);
        fearSlider.value = 0;
    }
    public void SpawnPredator()
    {
        if (currentLevel >= allPredators.Count)
        {
            SingletonBehaviour<Systems.GameManager>.Instance.ReportGameOver();
            return;
        }

        var grass = FindObjectsOfType<Grass>();
        // Parented to the spawner and started at its position, which is the point the predator
        // returns to when leaving.
        currPredator = Instantiate(allPredators[currentLevel], transform.position, Quaternion.identity, transform);
        currPredator.GetComponent<GenericPredatorScript>().StartPredatoring(grass);

        // Incremented after spawning, so while a predator is out, currentLevel is its level
        // counted from 1.
        currentLevel++;
    }

    public void DeletePredator()
    {
        Destroy(currPredator.gameObject);
        currPredator = null;
    }

    public void IncreaseFear(float _delta)
    {
        if (SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState == Systems.GameManager.GrassState.Panic || SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState == Systems.GameManager.GrassState.PrePanic)
        {
            // Later predators need more screaming: with fearScale 1, a second of screaming adds
            // 1.25 at level 1 but 0.625 at level 2.
            fearSlider.value += _delta * fearScale / (0.8f * currentLevel);
            if (fearSlider.value >= 1)
            {
                fearSlider.transform.parent.gameObject.SetActive(false);
                // The predator walks back and calls DeletePredator itself once it reaches the
                // spawner.
                currPredator.GetComponent<GenericPredatorScript>().SetLeaving();
                SingletonBehaviour<Systems.GameManager>.Instance.SetGrassState(Systems.GameManager.GrassState.Calm);
            }
        }
    }

}
