/*
 * Logs each frame the world distance between the children named "1" and "2".
 */
using UnityEngine;

public class lineika : MonoBehaviour {


	Transform first;
	Transform second;

	void Awake()
	{
		first = transform.Find ("1");
		second = transform.Find ("2");
		}
		

	void Update () {


		print (Vector3.Distance (first.position, second.position));
	}
}
