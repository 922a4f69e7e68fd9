using UnityEngine;

/// <summary>
/// Holds empty handlers with the same names as the animation event and Invoke targets on the
/// fighter scripts.
/// </summary>
public class Dummy : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }                      

    public void DamageDelay()
    {
    }
    public void AttackDelay()
    {
    }
    public void ShieldE()
    {
    }
}
