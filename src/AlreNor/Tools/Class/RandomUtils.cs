/*
 * Returns true when a uniform draw from 0 to 1, both ends included, is at most successRate.
 */
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Tools.Class
{
  public static class RandomUtils
  {
    // successRate = 0 => toujours faux
    // successRate = 1 => toujours vrai
    public static bool RandomBool(float successRate=0.5f)
    {
      return UnityEngine.Random.Range(0f,1f) <= successRate;
    }
  }
}
