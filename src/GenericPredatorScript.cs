/*
 * Drives one predator through a state machine. StartPredatoring sorts the grass by distance.
 * Update then walks the predator to each patch in turn, waits chewDuration seconds, destroys the
 * patch and moves on to the next. Reaching the first patch switches the game into panic, and
 * running out of patches reports game over and sends the predator back to the spawner, which
 * deletes it on arrival. A looping idle sound fades in on the way to the first patch and fades out
 * while leaving, and Update does nothing until StartPredatoring has filled grassTargets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Utils;

public class GenericPredatorScript : MonoBehaviour
{
    private Vector3 nextTarget;
    /// <summary>
    /// Following moves toward nextTarget, chewing counts down on the current patch, and leaving
    /// heads back to the spawner.
    /// </summary>
    public enum predatorState {following, chewing, leaving};
    private float chewCounter;
    public float chewDuration = 2f;
    public float moveSpeed = 1f;
    public predatorState myState;
    public PredatorType predatorType;

    public AudioClip idleSound;    
    public float chewingSoundTimer = 2f;
    private float currentSoundTimer;

    private AudioSource _idleAudioSource;
    private float _leaveScreenDistance;
    private float _enterScreenDistance;
    private float _startingAudioVolume;
    private List<Grass> grassTargets = null;
    /// <summary>
    /// Index into grassTargets of the patch being approached or chewed; index 0 is the patch
    /// nearest the spawn point.
    /// </summary>
    private int target = 0;

    void Awake()
    {
        _idleAudioSource = GetComponent<AudioSource>();
        _idleAudioSource.clip = idleSound;
        _idleAudioSource.loop = true;
        _startingAudioVolume = _idleAudioSource.volume;
        // The clip keeps looping from here on, and Update only changes its volume instead of
        // starting and stopping playback.
        _idleAudioSource.volume = 0;
        _idleAudioSource.Play();
    }

    void Update()
    {


        if (grassTargets == null)
            return;
        switch (myState)
        {
            case predatorState.following:
                transform.position = Vector3.MoveTowards(transform.position, nextTarget, Time.deltaTime * moveSpeed);
                if (target == 0)
                {
                    // Fade-in example: with _enterScreenDistance 10 and 4 units left, the volume
                    // is 0.6 of the starting volume, reaching full volume on arrival.
                    _idleAudioSource.volume = _startingAudioVolume * (1f - (Vector3.Distance(transform.position, nextTarget) / _enterScreenDistance));
                }
                // Exact equality works because MoveTowards returns the target itself once a step
                // covers the remaining distance.
                if (transform.position == nextTarget)
                {
                    if (target == 0)
                    {
                        SingletonBehaviour<Systems.GameManager>.Instance.SetGrassState(Systems.GameManager.GrassState.Panic);
                    }
                    myState = predatorState.chewing;
                    chewCounter = chewDuration;                    
                    break;
                }
                break;
            case predatorState.chewing:
                chewCounter -= Time.deltaTime;
                if (chewCounter <= 0)
                {
                    // The destroyed patch stays in the list, so indices keep matching target.
                    Destroy(grassTargets[target].gameObject);
                    myState = predatorState.following;
                    target++;
                    // Past the last patch, SetNextTarget reports game over and switches to
                    // leaving.
                    SetNextTarget(target);
                    chewCounter = chewDuration;
                }
                break;
            case predatorState.leaving:
                transform.position = Vector3.MoveTowards(transform.position, nextTarget, Time.deltaTime * moveSpeed);
                // Mirrors the fade-in, going from full volume at the start of the retreat to
                // silence at the spawner.
                _idleAudioSource.volume = _startingAudioVolume * (Vector3.Distance(transform.position, nextTarget) / _leaveScreenDistance);
                if (transform.position == nextTarget)
                {
                    PredatorSpawnerScript.instance.DeletePredator();
                }
                break;
        }
    }

    public void StartPredatoring(Grass[] _grass)
    {
        target = 0;
        // Sorted once by distance from the spawn point, so the order does not change as the
        // predator moves.
        grassTargets = _grass.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToList();
        // Set before SetNextTarget, which sends the predator back when there is no grass.
        myState = predatorState.following;
        SetNextTarget(target);
        _enterScreenDistance = Vector3.Distance(transform.position, nextTarget);
    }

    private void SetNextTarget(int _tar)
    {
        if (_tar >= grassTargets.Count())
        {
            SingletonBehaviour<Systems.GameManager>.Instance.ReportGameOver();
            SetLeaving();
        }
        else
        {
            // Keeps the predator's own height, so it moves only in the horizontal plane and LookAt
            // does not tilt it.
            nextTarget = new Vector3(grassTargets[_tar].transform.position.x, transform.position.y, grassTargets[_tar].transform.position.z);
            transform.LookAt(nextTarget, transform.up);
        }

    }

    public void SetLeaving()
    {
        myState = predatorState.leaving;
        nextTarget = PredatorSpawnerScript.instance.transform.position;
        transform.LookAt(nextTarget, transform.up);
        // Stored for the fade-out in Update, and since the state changes here, a predator called
        // away mid-chew stops chewing at once.
        _leaveScreenDistance = Vector3.Distance(transform.position, nextTarget);
    }
}
