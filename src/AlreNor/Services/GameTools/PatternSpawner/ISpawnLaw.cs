/*
 * Contract for a rule that gets a random pattern through a given picker.
 */
using System.Collections.Generic;
using RSG;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    public interface ISpawnLaw
    {
        IPromise<PatternController> GetRandomPattern(IPatternPicker patternPicker, Dictionary<string, object> parameters);
    }
}
