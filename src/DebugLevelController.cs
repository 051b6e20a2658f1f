/*
 * Debug hook that spawns levels from the generator and clears them. Start anchors the
 * ClassicSpawner at beginTransform, and DespawnAll restores that same anchor after clearing.
 */
using AlreNor.Services.GameTools.LevelGenerator;
using UnityEngine;

public class DebugLevelController : MonoBehaviour
{
    [SerializeField] private LevelGeneratorBehaviour generator;
    [SerializeField] private Transform beginTransform;

    private void Start()
    {
        generator.GetSpawner<ClassicSpawner>().SetPreviousEndTransform(beginTransform);
    }

    public void GenerateLevel()
    {
        generator.Spawn();
    }

    public void DespawnAll()
    {
        generator.GetSpawner<ClassicSpawner>().DespawnAll();
        generator.GetSpawner<ClassicSpawner>().SetPreviousEndTransform(beginTransform);
    }

}
