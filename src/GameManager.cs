using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;

namespace Systems
{
    /// <summary>
    /// Runs the cycle of the grass: Growing, PrePanic when a predator is sent, Panic when it arrives,
    /// Calm when it is scared off, then Growing again.
    /// </summary>
    public class GameManager : SingletonBehaviour<GameManager>
    {
        public enum GrassState { Growing, PrePanic, Panic, Calm };

        public GrassState CurrentGrassState { get; private set; }
        public float growthFactor;

        public float growingTime = 15f;
        public float calmTime = 5f;

        public event Action OnGrassGrowing;
        public event Action OnGrassPrePanic;
        public event Action OnGrassPanic;
        public event Action OnGrassCalm;

        private bool opened;
        private float stateTimer;

        void Update()
        {
            // Entered here rather than in Awake, so the scripts that subscribe in their Start see it.
            if (!opened)
            {
                opened = true;
                SetGrassState(GrassState.Growing);
            }
            stateTimer += Time.deltaTime;
            if (CurrentGrassState == GrassState.Growing && stateTimer >= growingTime)
            {
                SetGrassState(GrassState.PrePanic);
            }
            else if (CurrentGrassState == GrassState.Calm && stateTimer >= calmTime)
            {
                SetGrassState(GrassState.Growing);
            }
        }

        public void SetGrassState(GrassState state)
        {
            CurrentGrassState = state;
            stateTimer = 0;
            switch (state)
            {
                case GrassState.Growing:
                    OnGrassGrowing?.Invoke();
                    break;
                case GrassState.PrePanic:
                    OnGrassPrePanic?.Invoke();
                    break;
                case GrassState.Panic:
                    OnGrassPanic?.Invoke();
                    break;
                case GrassState.Calm:
                    OnGrassCalm?.Invoke();
                    break;
            }
        }

        public void ReportGameOver()
        {
            // Back to the title, scene 0.
            SceneManager.LoadScene(0, LoadSceneMode.Single);
        }
    }
}
