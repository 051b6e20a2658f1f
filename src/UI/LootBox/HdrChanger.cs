/*
 * Before each render, sets the emission colour of every material on this renderer to the colour
 * captured at Awake times multiplier, so the factor never compounds from frame to frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.LootBox
{
    [RequireComponent(typeof(Renderer))]
    public class HdrChanger : MonoBehaviour
    {
        [SerializeField] private float multiplier = 1;
        private readonly Dictionary<Material, Color> initialColors = new Dictionary<Material, Color>();
        private Material[] materials;
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

        private void Awake()
        {
            // Renderer.materials returns per-renderer instances, so these edits leave shared
            // assets alone; the same instances key the dictionary.
            materials = GetComponent<Renderer>().materials;
            foreach (Material material in materials)
            {
                initialColors[material] = material.GetColor(EmissionColor);
            }
        }

        private void OnRenderObject()
        {
            foreach (Material material in materials)
            {
                material.SetColor(EmissionColor, initialColors[material] * multiplier);
            }
        }
    }
}
