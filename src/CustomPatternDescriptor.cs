/*
 * Pattern hooks that activate the object after it spawns and destroy its GameObject before it
 * despawns.
 */
using UnityEngine;

public class CustomPatternDescriptor : AlreNor.Services.GameTools.LevelGenerator.PatternDescriptor
{

    public override void AfterSpawn()
    {
        gameObject.SetActive(true);
    }

    public override void BeforeDespawn()
    {
        GameObject.Destroy(gameObject);
    }
}
