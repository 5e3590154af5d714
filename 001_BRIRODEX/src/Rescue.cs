using UnityEngine;

/// <summary>
/// Holds only a flag for whether the rescue animation should play. No behaviour reads it here.
/// </summary>
public class Rescue : MonoBehaviour
{
    public bool               playAnim            = false;                            // Whether or not to play the rescue animation
    
    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }
}
