/*
 * Represents one shop entry for a skin product. Setup stores the product, sets the label and, when
 * quantity is positive, activates the child in trans whose name matches the product id.
 * UpdateState then picks the Active, Unlocked or Locked animator state and sets interactivity from
 * ownership and ShopMenu.CurrentSkin. UpdateSkinIcon repeats the label and icon step only on the
 * button that holds the same product id. After the gamestart event the button can no longer be
 * clicked.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace UI.Shop
{
    public class SkinButton : MonoBehaviour
    {
        public Transform selecticon;
        private ShopProduct product;

        public Transform[] trans;

        public Button Button { get { return GetComponentInChildren<Button>(); } }

        void Awake()
        {
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, (a) => { GetComponentInChildren<Button>().interactable = false; });
        }
        public void UpdateSkinIcon(ShopProduct skin)
        {
            // Every button receives each clicked product, so only the matching one refreshes;
            // product must already be set by Setup.
            if (product.ProductId != skin.ProductId)
            {
                return;
            }

            product = skin;
            Text label = GetComponentInChildren<Text>();                        
            if (label != null)
                label.text = skin.Name;

            if (skin.Quantity > 0)
                for (int i = 0; i < trans.Length; i++)
                {
                    if (trans[i].name.Equals(skin.ProductId))
                    {
                        trans[i].gameObject.SetActive(true);
                        // Stops at the first child whose name equals the id; children activated
                        // earlier stay active.
                        return;
                    }
                }
        }

        public void Setup(ShopProduct skin)
        {
            selecticon.gameObject.SetActive(false);
            product = skin;
            Text label = GetComponentInChildren<Text>();            
            if (label != null)
                label.text = skin.Name;

            if (skin.Quantity > 0)
                for (int i = 0; i < trans.Length; i++)
                {
                    if (trans[i].name.Equals(skin.ProductId))
                    {
                        trans[i].gameObject.SetActive(true);
                        break;
                    }
                }
            UpdateState();
        }

        private System.Collections.IEnumerator Load(string path, UnityEngine.UI.Image icon)
        {
            // Downloads an image from path and assigns it to icon as a 128 by 128 sprite; errors
            // are only printed.
            WWW www = new WWW(path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                print(www.error);
            }
            else if (www.isDone)
            {
                Texture2D img = new Texture2D(128, 128);
                www.LoadImageIntoTexture(img);
                icon.sprite = Sprite.Create(img, new Rect(0, 0, 128, 128), Vector2.zero);
            }
        }

        public void UpdateState()
        {
            bool unlocked = product.IsOwned;
            var animator = GetComponent<Animator>();

            // Clickable only when the skin is owned and not already selected; for example, the
            // current skin shows Active but cannot be clicked again.
            GetComponentInChildren<Button>().interactable = unlocked && ShopMenu.CurrentSkin != product.ProductId;

            if (ShopMenu.CurrentSkin == product.ProductId)
            {
                selecticon.gameObject.SetActive(true);
                animator.Play("Active");
            }
            else if (unlocked)
            {
                selecticon.gameObject.SetActive(false);
                animator.Play("Unlocked");
            }
            else
            {
                // Locked buttons leave selecticon unchanged.
                animator.Play("Locked");
            }
        }
    }
}
