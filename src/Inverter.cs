/*
 * Camera image effect that blits each frame through a material made from shader, passing Progress,
 * the current screen size in pixels and Center as separate floats.
 */
using UnityEngine;

public class Inverter : MonoBehaviour
{
    [SerializeField] 
    private Shader shader;
    
    [SerializeField]
    [Range(0.0f,1.0f)] 
    public float Progress;

    public Vector2 Center;
    
    private Material material;
    
    private void Awake()
    {
        material = new Material(shader);
    }
    
    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        material.SetFloat("_Progress", Progress);
        // Screen size is read every frame, so a resolution change reaches the shader on the next
        // frame.
        material.SetFloat("_screenW", Screen.width);
        material.SetFloat("_screenH", Screen.height);
        material.SetFloat("_centerX", Center.x);
        material.SetFloat("_centerY", Center.y);
        Graphics.Blit(src, dest, material);
    }
}
