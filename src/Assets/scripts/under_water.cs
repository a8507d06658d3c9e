/*
 * Switches the fog, the water's rotation and the skybox tint between underwater and surface
 * settings each frame. The choice depends on whether this object sits below the "water"-tagged
 * object's height. Awake stores the surface fog values so they can be restored.
 */
using UnityEngine;

public class under_water : MonoBehaviour {

	private Transform water;
	public  Color under_water_color = new Color (0.22f, 0.65f, 0.77f, 0.5f);
	private Color up_color;
	private float up_desteny;
	public float under_water_desteny = 0.03f;
	public Color underwater_color;
	private Color sky_color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
	private Vector3 under_water_angle = new Vector3 (0 , 0 , 180);
	private Vector3 normal_angle ;

	void Awake () {

		water = GameObject.FindGameObjectWithTag ("water").transform;
		normal_angle = water.eulerAngles;
		up_color = RenderSettings.fogColor;
		up_desteny = RenderSettings.fogDensity;

	}
	
	void Update () {

		if (transform.position.y < water.position.y) {


			RenderSettings.fogColor = under_water_color;
			RenderSettings.fogDensity = under_water_desteny;
			// Turns the water 180 degrees about z while the object is below it.
			water.eulerAngles = under_water_angle;
			RenderSettings.skybox.SetColor("_Tint" , underwater_color);

		} else {
			RenderSettings.fogColor = up_color;
			RenderSettings.fogDensity = up_desteny;
			water.eulerAngles = normal_angle;
			RenderSettings.skybox.SetColor("_Tint" , sky_color );
		}
	
	}

}
