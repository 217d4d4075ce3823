/*
 * Destroys this object after its layer-0 animation state's length plus delay.
 */
using UnityEngine;
 
public class AnimationAutoDestroy: MonoBehaviour
{
    public float delay = 0;
    void Start()
    {
        Destroy(gameObject, GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length + delay);
    }
}
