/*
 * Holds the level prefabs in play order and picks the next scene when a LevelFinished message
 * arrives through the mediator. A loss sets a repeat flag and reloads "Room". A win also reloads
 * "Room" while levels remain, and loads "GameOver" once the queue is empty. GetNextLevel reads the
 * same flag: it re-instantiates the last dequeued prefab, or dequeues the next one.
 */
using System;
using System.Collections.Generic;
using Vellenia.GMTK23.Events;
using Vellenia.GMTK23.Events.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using DI = Vellenia.GameCore.DI;

namespace Vellenia.GMTK23.Levels
{
    public class LevelManager : MonoBehaviour
    {
        [SerializeField] private GameObject[] _levelPrefabs;

        public bool GameStarted { get; set; } = false;

        private Mediator _mediator;
        
        private Queue<GameObject> _levelQueue;
        private GameObject _currentLevelPrefab;
        private bool _repeatLevel = false;

        private void Awake()
        {
            _mediator = DI.GameContext.GetService<Mediator>();
            // Built in Awake, which Unity runs before OnEnable, so the mediator exists before the
            // subscription is made.
            _levelQueue = new Queue<GameObject>(_levelPrefabs);
        }
        
        private void OnEnable()
        {
            _mediator.Subscribe<LevelFinished>(OnLevelFinished);
        }

        private void OnDisable()
        {
            _mediator.Unsubscribe<LevelFinished>(OnLevelFinished);
        }

        private void OnLevelFinished(LevelFinished obj)
        {
            // The flag persists until the next LevelFinished, so any GetNextLevel call after a
            // loss keeps returning the same level.
            _repeatLevel = !obj.Won;
            if (_repeatLevel)
            {
                SceneManager.LoadScene("Room");
                return;
            }
            
            // Example: with two prefabs, after both have been dequeued and the second is won,
            // Count is 0 and "GameOver" is loaded.
            if(_levelQueue.Count == 0)
            {
                SceneManager.LoadScene("GameOver");
                return;
            }
            SceneManager.LoadScene("Room");
        }

        public LevelWatcher GetNextLevel()
        {
            GameObject prefabToInstantiate;
            // Reuses the prefab remembered below without touching the queue.
            if (_repeatLevel) prefabToInstantiate = _currentLevelPrefab;
            else
            {
                if (_levelQueue.Count == 0) throw new Exception("No more levels");
                prefabToInstantiate = _levelQueue.Dequeue();
                _currentLevelPrefab = prefabToInstantiate;
            }
            
            // The prefab is expected to carry a LevelWatcher component on its root.
            return Instantiate(prefabToInstantiate).GetComponent<LevelWatcher>();
        }

        public void RestartQueue()
        {
            // Builds a fresh queue from the array but leaves the repeat flag as it is.
            _levelQueue = new Queue<GameObject>(_levelPrefabs);
        }
    }
}
