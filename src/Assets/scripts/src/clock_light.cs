using UnityEngine;
using System;

public class clock_light : MonoBehaviour {

    private Vector3 rot;

    void Awake()
    {

    }

    void Update()
    {
        rot.y = Mathf.Abs(DateTime.Now.Hour - 12f) * 30f + DateTime.Now.Minute * 0.5f;
        rot.x = 19f;
        transform.eulerAngles = rot;
    }
}
