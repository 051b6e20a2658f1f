/*
 * Level asset, creatable from the asset create menu, holding a fixed-composition flag, a
 * difficulty list and a pattern list.
 */
using System.Collections.Generic;
using UnityEngine;
using Entities.LevelDesign;


namespace LevelDesign {
    [CreateAssetMenu]
    public class Level : ScriptableObject
    {

        public bool HasFixedComposition;

        public List<Entities.LevelDesign.Difficulty> DifficultyComposition;

        public List<Pattern> FixedComposition;

    }

}
