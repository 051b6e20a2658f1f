/*
 * Abstract ScriptableObject base for skin assets, holding only a name field.
 */
using UnityEngine;

namespace AlreNor.Services.GameTools.OfflineShop
{
    public abstract class PlayerSkinScriptable : ScriptableObject
    {
        public string name;
    }
}
