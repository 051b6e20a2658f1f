/*
 * Base for bundle load steps that can be yielded from a coroutine. MoveNext advances the step
 * (Update) and stays true until IsDone, and Current is null, so each step waits one frame.
 */
#region

using UnityEngine;
using System.Collections;

#endregion

namespace AlreNor.Tools.AssetBundles
{
    /// <summary>
    ///     AssetBundle loading operation abstract class
    ///     It is used to provide a standard of the loading operation.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        #region IEnumerator

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            Update();
            return !IsDone();
        }

        public void Reset()
        {
        }

        #endregion

        public abstract bool Update();

        public abstract bool IsDone();
    }
}
