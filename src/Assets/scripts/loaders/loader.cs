/*
 * On wake, picks a save folder from the ConsState preference, clears the preferences describing
 * the pending load, waits half a second and loads scene index 1. For the users state it also
 * removes a downloaded .gn save that has no matching .jpg beside it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Database;
using System.IO;

public class loader : MonoBehaviour {

public Image splash;
public string scene = "terr";
void Awake()
{
	StartCoroutine ("LoadScene");
}
IEnumerator SplashIn()
{
	Color start_col = splash.color;
	// Twenty steps of 0.05 alpha, 0.05 seconds apart, raise alpha by 1.0 over about a second.
	for (int a = 0; a < 20; a++) {
            yield return new WaitForSeconds (0.05f);
			start_col.a += 0.05f;
			splash.color = start_col;
        }
}
IEnumerator LoadScene()
{
	string car_name = PlayerPrefs.GetString ("TempName");
	string folder_name = "/saves1/";
	if(PlayerPrefs.GetString ("ConsState") == "cons"){
		folder_name = "/seves1/";
	}
	if (PlayerPrefs.GetString ("ConsState") == "users") {
		folder_name = "/saves_from_base/";
		if(File.Exists(Application.persistentDataPath + folder_name + car_name + ".gn")
			&& !File.Exists(Application.persistentDataPath + folder_name + car_name + ".jpg")){
			File.Delete (Application.persistentDataPath + folder_name + car_name + ".gn");
		}
	}
	// Clearing these keys makes the next run use the default folder unless they are set again.
	PlayerPrefs.DeleteKey ("loaded_apparat");
	PlayerPrefs.DeleteKey ("TempName");
	PlayerPrefs.DeleteKey ("ConsState");
	yield return new WaitForSeconds (0.5f);
	SceneManager.LoadScene (1);
}
void Update()
{

}
}
