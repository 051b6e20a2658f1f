/*
 * Empty MonoBehaviour; Start and Update have no body, so it adds no behaviour.
 */
using UnityEngine;

public class FlipBoostFx : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
