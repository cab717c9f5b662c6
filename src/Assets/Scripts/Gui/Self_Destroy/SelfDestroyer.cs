/*
 * Gives other code a public method that destroys this component's GameObject.
 */
using UnityEngine;

public class SelfDestroyer : MonoBehaviour {

    public void Destroy()
    {
        Destroy(gameObject);
    }

}
