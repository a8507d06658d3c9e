/*
 * Button handler that sends RatingPluse or RatingMinus, chosen by rating_pluse, to the object
 * tagged firebase, passing the text of the sibling named name.
 */
using UnityEngine;
using UnityEngine.UI;

public class rating_change : MonoBehaviour {
  public bool rating_pluse;
  private GameObject firebase_manager;

    void Awake()
    {
      firebase_manager = GameObject.FindGameObjectWithTag ("firebase");
    }
    /// <summary>
    /// The parent needs a child named name with a Text component, or reading text throws.
    /// </summary>
    public void Rating()
	{
		
		if(rating_pluse)
          firebase_manager.SendMessage ("RatingPluse",transform.parent.Find ("name").GetComponent<Text>().text,SendMessageOptions.DontRequireReceiver);
		else
		   firebase_manager.SendMessage ("RatingMinus",transform.parent.Find ("name").GetComponent<Text>().text,SendMessageOptions.DontRequireReceiver);
	}
}
