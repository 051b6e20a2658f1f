/*
 * Abstract MonoBehaviour base holding the ShopProduct that an instantiated prefab shows;
 * ShopManager calls Init, which subclasses may override.
 */
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    public abstract class ShopProductComponent : MonoBehaviour
    {
        public ShopProduct Product { get; private set; }

        public ShopProductComponent(ShopProduct product)
        {
            this.Init(product);
        }

        public virtual void Init(ShopProduct product)
        {
            this.Product = product;
        }
    }
}
