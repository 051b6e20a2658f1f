/*
 * Scene component that ties a picker, a chooser and a spawner together. Awake hands each of them
 * this instance, and Spawn asks the chooser for a pattern and passes it to the spawner, returning
 * the placed copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.GameTools.LevelGenerator
{
    public class LevelGeneratorBehaviour : MonoBehaviour
    {
        [SerializeField] internal PatternPicker PatternPicker;
        [SerializeField] internal PatternChooser PatternChooser;
        [SerializeField] internal PatternSpawner PatternSpawner;

        public PatternPicker GetPicker()
        {
            return PatternPicker;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the assigned picker is not a T; the same holds
        /// for the other generic getters.
        /// </summary>
        public T GetPicker<T>() where T : PatternPicker
        {
            return (T) PatternPicker;
        }

        public PatternChooser GetChooser()
        {
            return PatternChooser;
        }

        public T GetChooser<T>() where T : PatternChooser
        {
            return (T) PatternChooser;
        }

        public PatternSpawner GetSpawner()
        {
            return PatternSpawner;
        }

        public T GetSpawner<T>() where T : PatternSpawner
        {
            return (T) PatternSpawner;
        }

        void Awake()
        {
            Init();
        }

        public void Init()
        {
            PatternPicker.Init(this);
            PatternChooser.Init(this);
            PatternSpawner.Init(this);
        }

        /// <summary>
        /// data reaches the chooser unchanged; it can be null only for choosers that never read it.
        /// </summary>
        public PatternDescriptor Spawn(Dictionary<string, object> data = null)
        {
            var pattern = PatternChooser.GetPattern(data);

            return PatternSpawner.SpawnPattern(pattern);
        }
    }
}
