/*
 * Full-screen dissolve for the camera this sits on: every rendered frame is copied from src to
 * dest through a material built from shader, with the public fields pushed as shader properties.
 */
using UnityEngine;

public class Dissolve : MonoBehaviour
{

    [SerializeField] 
    private Shader shader;

    public float Progress;

    public float Gradient = 1.0f;
    public Texture2D DissolveMask;

    public Vector2 Offset = Vector2.zero;
    public Vector2 Scale = Vector2.one;
    public Color DissolveColor;
    public float PerspectiveFactor = 1.0f;
    private Material material;
    
    private void Awake()
    {
        // shader must be assigned before Awake; the material is created once and reused every
        // frame.
        material = new Material(shader);
    }
    
    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Vector2 cameraPosition = GetComponent<Camera>().transform.position;
        // Any Offset set in the inspector is overwritten here each frame. The Vector2 cast drops
        // z, so a camera at (4, 2, -10) with PerspectiveFactor 0.5 gives (2, 1).
        Offset = cameraPosition * PerspectiveFactor;
        
        material.SetFloat("_Gradient", Gradient);
        material.SetFloat("_Progress", Progress);
        material.SetVector("_Offset", Offset);
        material.SetVector("_Scale", Scale);
        material.SetTexture("_Mask", DissolveMask);
        material.SetColor("_DissolveColor", DissolveColor);
        Graphics.Blit(src,dest,material);
    }
    
}
