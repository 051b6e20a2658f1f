/*
 * Contract for picking a pattern controller, at random or a specific one, from caller-supplied
 * parameters, asynchronously.
 */
using System.Collections.Generic;
using RSG;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    public interface IPatternPicker
    {
        IPromise<PatternController> GetRandomPattern(Dictionary<string, object> parameters);

        IPromise<PatternController> GetSpecificPattern(Dictionary<string, object> parameters);
    }
}
