/*
 * Holds an el_tupe value on a component whose Start and Update are empty.
 */
using UnityEngine;

public class box : MonoBehaviour {

    public el_tupe tupe;

    void Start()
    {

    }

    void Update () {
	
	}
}
