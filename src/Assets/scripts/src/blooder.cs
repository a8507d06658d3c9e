/*
 * Each Blood message swaps the renderer's main texture to the next entry of tex and stops changing
 * once every texture has been used.
 */
using UnityEngine;

public class blooder : MonoBehaviour {

	public Texture[] tex;
	private int blood_index;
	private Renderer rend;

	void Awake () {
		rend = GetComponent<Renderer>();
	}

	void Blood()
	{
        if (blood_index != tex.Length)
        {
            rend.material.mainTexture = tex[blood_index];
            blood_index++;
        }
    }
}
