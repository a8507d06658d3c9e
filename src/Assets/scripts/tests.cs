/*
 * Check adds to bads every scene object whose MeshRenderer material uses the Standard shader.
 * Repeated calls add the same objects again.
 */
using UnityEngine;
using System.Collections.Generic;

public class tests : MonoBehaviour {

	private GameObject[] objs ;
	public List<GameObject> bads = new List<GameObject>();

	void Check()
	{
		objs = FindObjectsOfType<GameObject> ();
		for (int i = 0 ; i < objs.Length ; i ++)
		{
			if (objs [i].GetComponent<MeshRenderer> () != null)
				if (objs [i].GetComponent<MeshRenderer> ().material.shader == Shader.Find ("Standard")) {
					bads.Add (objs [i]);
				}

		}

	}

	void Update () {
	
	}
}
