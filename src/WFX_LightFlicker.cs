/*
 * Toggles the attached Light on and off repeatedly, waiting roughly time seconds of frame time
 * between toggles.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
    public float time = 0.05f;
    float timer;
    void Start()
    {
        timer = time;
        StartCoroutine("Flicker");
    }

    IEnumerator Flicker()
    {
        while (true)
        {
            GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
            // The do-while yields at least one frame even when time is zero or negative, so the
            // loop never toggles twice in one frame.
            do
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            while (timer > 0);
            timer = time;
        }
    }
}
