/*
 * Turns this object's rotation by local clock time.
 */
using UnityEngine;
using System;

public class clock_light : MonoBehaviour {

    private Vector3 rot;

    void Awake()
    {

    }

    void Update()
    {
        // Noon gives 0°; 18:30 gives 6.5 × 30 = 195°.
        rot.y = Mathf.Abs(DateTime.Now.Hour + DateTime.Now.Minute / 60f - 12f) * 30f;
        rot.x = 19f;
        transform.eulerAngles = rot;
    }
}
