/*
 * Fills the attached Text with one of three inspector strings by system language. English is the
 * default, replaced for Russian or any Chinese variant, and the text colour is then forced to
 * opaque white.
 */
using UnityEngine;
using UnityEngine.UI;

public class local_localisator : MonoBehaviour {
   public string en;
   public string ru;
   public string cn;
   private Text txt;
	void Start () {
     txt = GetComponent<Text>();
     txt.text = en;
          if(Application.systemLanguage == SystemLanguage.Russian)
          {
          txt.text = ru;
          }
		  if(Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional || Application.systemLanguage == SystemLanguage.Chinese)
		  {
		    txt.text = cn;
		  }
		  txt.color = new Color(1f,1f,1f,1f);
	}
  void Update(){
     
  }
} 
