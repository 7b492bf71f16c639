/*
 * Gives a UI element two self-reversing effects: Bump raises its RectTransform by distance and
 * Pound grows its scale by poundSize, and each starts a coroutine that undoes exactly that change
 * after delay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedThing : MonoBehaviour
{
    float distance = 10;
    float delay = 0.25f;
    float poundSize = 0.25f;

    public void Bump ()
    {
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.position += new Vector3(0, distance, 0);
        // The coroutine is started by name, so renaming Delay or DelayPound silently drops the
        // undo step.
        StartCoroutine("Delay");
    }

    void Debump ()
    {
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.position += new Vector3(0, -distance, 0);
    }

    private IEnumerator Delay ()
    {
        yield return new WaitForSeconds(delay);
        Debump();
    }

    public void Pound ()
    {
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.localScale += new Vector3(poundSize, poundSize,poundSize);
        StartCoroutine("DelayPound");
    }

    void Depound()
    {
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.localScale -= new Vector3(poundSize, poundSize, poundSize);
    }

    private IEnumerator DelayPound()
    {
        yield return new WaitForSeconds(delay);
        Depound();
    }
}
