/*
 * Spawns level pieces with a rising score parameter and can reset the ClassicSpawner to the anchor
 * that Start gives it.
 */
using System.Collections.Generic;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.GameTools.LevelGenerator;
using UnityEngine;

public class InfiniteLevelController : MonoBehaviour
{
    [SerializeField] private LevelGeneratorBehaviour generator;
    [SerializeField] private Transform beginTransform;
    [SerializeField] private int ScoreToSpawn;

    void Start()
    {
        generator.GetSpawner<ClassicSpawner>().SetPreviousEndTransform(beginTransform);
    }

    public void GenerateLevel()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["score"] = ScoreToSpawn;
        // The increment happens after the value is stored, so starting from 0, successive calls
        // pass 0, 10, 20.
        ScoreToSpawn += 10;
        generator.Spawn(parameters);
    }

    public void DespawnAll()
    {
        // Despawning leaves ScoreToSpawn unchanged, so later spawns continue from the higher
        // score.
        generator.GetSpawner<ClassicSpawner>().DespawnAll();
        generator.GetSpawner<ClassicSpawner>().SetPreviousEndTransform(beginTransform);
    }
}
