/*
 * On wake, replaces each double underscore in the attached Text with a newline, giving labels line
 * breaks.
 */
using UnityEngine;
using UnityEngine.UI;
public class new_liner : MonoBehaviour {
  private Text txt;
  private string str;
  void Awake()
  {
    txt = GetComponent<Text>();
    str = txt.text;
    str = str.Replace ("__","\n");
    txt.text = str;
  }
  void Update () {
  }
}
