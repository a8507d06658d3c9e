/*
 * Awakeold merges the meshes of direct children named "joint" into one new child and hides the
 * renderers of the originals. Each child's local position, rotation and scale become its combine
 * matrix, so the merged mesh sits in this object's local space. The holder is then given this
 * transform's position and rotation to line it up.
 */
using UnityEngine;
using System.Collections.Generic;

public class joint_combine : MonoBehaviour {

	void Awakeold () {
		List<MeshFilter> meshFilters = new List<MeshFilter>(0);

		for(int j = 0; j < transform.childCount; j++)
		{
			if (transform.GetChild (j).name == "joint") {
				meshFilters.Add (transform.GetChild (j).GetComponent<MeshFilter> ());
					transform.GetChild (j).GetComponent<MeshRenderer> ().enabled = false;
				}
		}

		CombineInstance[] combine = new CombineInstance[meshFilters.Count];
		
		for(int k = 0; k < meshFilters.Count; k++)
		{
			combine[k].mesh = meshFilters[k].sharedMesh;
			combine[k].transform = Matrix4x4.TRS(meshFilters[k].transform.localPosition, meshFilters[k].transform.localRotation, meshFilters[k].transform.localScale);
		}

		GameObject obj = new GameObject ("jm");

		// The copy made by Instantiate, not the "jm" object built above, becomes the merged
		// holder.
		obj = Instantiate (obj);
		obj.name = "joint";
		obj.transform.position = transform.position;
		obj.transform.rotation = transform.rotation;
		obj.transform.SetParent (transform);
		obj.AddComponent<MeshFilter> ();
		MeshRenderer ren = obj.AddComponent<MeshRenderer> ();
		ren.material =  meshFilters[0].transform.GetComponent<MeshRenderer> ().material;
		
		obj.transform.GetComponent<MeshFilter>().mesh = new Mesh();
		// With mergeSubMeshes true the result is a single submesh, so the one material taken from
		// the first joint covers all of it.
		obj.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, true, true);
	
	}
}
