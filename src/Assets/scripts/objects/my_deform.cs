/*
 * Dents this object's mesh on impact. Awake copies the vertices and, through MakeCollider, spawns
 * a small sphere-collider child at each distinct vertex position. It then records every child's
 * start position. Collisions stronger than min_force build a DeformData. Deform pushes nearby
 * control points, and the vertices around them, along the hit direction within max_deform, then
 * writes the vertices back to the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class my_deform : MonoBehaviour{
  private Transform[] points;
  private Vector3[] points_pos;
  private Vector3[] start_pos;
  public bool awake_body;
  public float influense_dist = 1f;
  public float deform_rad = 2f;
  public float max_deform = 0.5f;
  public float min_force = 1f;
  public float deform_multipler = 1f;
  public bool need_coll_enter;
  public bool need_cos_stay;
  public bool make_collider = true;
  public int interractions = 10;
  public float point_influense = 1f;
  private MeshFilter m_filter;
  private Mesh cur_mesh;
  private Vector3[] verts;
  public Transform pointtt;
  
    void Awake()
  {
    m_filter = GetComponent<MeshFilter>();
    // MeshFilter.mesh returns a per-object instance, so edits leave the shared asset untouched.
    cur_mesh = m_filter.mesh;
    verts = m_filter.mesh.vertices;
    StartCoroutine("MakeCollider");
  }
  List<Vector3> doubles = new List<Vector3>(0);
  void MakeCollider()
  {
	  if(make_collider)
     for(int a = 0;a < verts.Length;a++)
     {
	     bool sp = true;
	     // Exact coordinate match, so a repeated vertex position gets only one collider.
	     foreach(Vector3 vec in doubles)
	     {
	       if(vec.x == verts[a].x)
		   if(vec.y == verts[a].y)
		   if(vec.z == verts[a].z)
		   {
		       sp = false;
		   }
	     }
	     if(sp)
	     {
	       doubles.Add (verts[a]);
	       GameObject g = new GameObject("coll");
	       SphereCollider sph = g.AddComponent<SphereCollider>();
	       sph.radius = 0.2f;
	       g.transform.SetParent (transform);
	       g.transform.localPosition = verts[a];
	     }
     }
	  
    // The result includes this transform itself, which Deform skips by comparison.
    points = GetComponentsInChildren<Transform>();
    points_pos = new Vector3[points.Length];
    start_pos = new Vector3[points.Length];
    for(int a = 0;a < points.Length;a++)
    {
      points_pos[a] = points[a].localPosition;
      start_pos[a] = points[a].localPosition;
    }
	if(awake_body)
    gameObject.GetComponent<Rigidbody>().isKinematic = false;
  }
    void Update ()
    {
		// Draws each stored debug ray in the Scene view.
		foreach(DebugPoint p in deb_p)
		{
			Debug.DrawRay(p.pos,p.dir*7f,p.col);
		}
  
    }
	public void butt ()
	{
		
	}
	void OnCollisionEnter(Collision coll)
	{
		if(need_coll_enter)
		if(coll.relativeVelocity.magnitude > min_force)
		if(coll.contacts[0].otherCollider.transform.parent != transform)
		{
			DeformData dat = new DeformData();
			dat.point = coll.contacts[0].point;
			dat.direction = coll.relativeVelocity.normalized;
			dat.force = coll.relativeVelocity.magnitude;
			Deform (dat);
		}
	}
	void OnCollisionStay(Collision coll)
	{
		if(need_cos_stay)
		foreach(ContactPoint coo in coll.contacts)
		{
		if(coo.otherCollider.attachedRigidbody != null)
		if(coll.relativeVelocity.magnitude > min_force)
		if(coo.otherCollider.transform.parent != transform)
		{
			DeformData dat = new DeformData();
			dat.point = coo.point;
			// Uses the direction between collider centres rather than the relative velocity.
			dat.direction = (coo.thisCollider.transform.position - coo.otherCollider.transform.position).normalized;
			dat.force = coll.relativeVelocity.magnitude * deform_multipler;
			Deform (dat);
		}
		}
	}
	void Deform(DeformData def_data)
	{
		Matrix4x4 str = transform.worldToLocalMatrix;
		Vector3 coll_point = str.MultiplyPoint (def_data.point);
		Vector3 direc = str.MultiplyVector (def_data.direction);
  	Vector3 dir = Vector3.zero;
		for(int a = 0;a < points.Length;a++)
		{
			// Only control points within influense_dist of the hit, in local space, are affected.
			if(points[a] != transform && (points[a].localPosition - coll_point).magnitude < influense_dist)
			{
				// A point already moved max_deform from its start takes no further push.
				if((start_pos[a] - points[a].localPosition).magnitude < max_deform)
				{
				// The push falls off with distance. With a unit direc, force 4 at distance 0.5
				// gives length 8, which the next check cuts to max_deform (0.5 by default).
				dir = direc * def_data.force/((points[a].localPosition - coll_point).magnitude);
				if(dir.magnitude > max_deform)
				{
					dir = dir.normalized * max_deform;
				}
				// Every vertex within point_influense of the point's old position moves with it,
				// so the surface follows its collider sphere.
				for(int b = 0;b < verts.Length;b++)
				{
					if((points[a].localPosition - verts[b]).magnitude < point_influense)
					{
						verts[b] += dir;
					}
				}
				points[a].localPosition += dir;
				}
			}
		}
		// Mesh.vertices hands out a copy, so the edited array must be assigned back. Normals and
		// bounds are refreshed for lighting and culling.
		cur_mesh.vertices = verts;
		cur_mesh.RecalculateNormals ();
		cur_mesh.RecalculateBounds ();
	}
	List<DebugPoint> deb_p = new List<DebugPoint>(0);
	Vector3 debug_pos = Vector3.zero;
	Color debug_color = Color.white;
}
public class DebugPoint
{
	public Vector3 pos;
	public Vector3 dir;
	public Color col;
}
/// <summary>
/// Carries a world-space hit point, a direction and a force magnitude from the collision callbacks
/// to Deform.
/// </summary>
public class DeformData
{
	public Vector3 point;
	public Vector3 direction;
	public float force;
}
