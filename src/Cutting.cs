/*
 * Each time the object is enabled, it plays the Cutting animation, then after half a second
 * detaches from its parent and returns itself to the pool.
 */
using UnityEngine;
using System.Collections;

public class Cutting : MonoBehaviour
{
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();

    }

    void OnEnable()
    {
        StartCoroutine(PlayProc());
    }

    IEnumerator PlayProc()
    {
        animator.Play("Cutting");

        yield return new WaitForSeconds(0.5f);

        // Detaching first keeps the pooled object from staying under its old parent.
        transform.parent = null;

        ObjectPool.Recycle(this);
    }
}
