/*
 * Replaces the system cursor with a UI Image that follows the mouse every frame and switches
 * sprites while the left button is held. Escape shows the system cursor again.
 */
using UnityEngine;
using UnityEngine.UI;
public class mouse_canger : MonoBehaviour {
       public Sprite hand_norm;
       public Sprite hand_click;
	   public Image pointer;
       private RectTransform pointer_trs;
       private Vector2 rect_pos;
void Awake () 
{
  pointer_trs = pointer.GetComponent<RectTransform>(); 
  Cursor.visible = false;
}
void Update () {
       // Converts mouse pixels into the parent rect's local space. The null camera is what a
       // Screen Space Overlay canvas expects.
       RectTransformUtility.ScreenPointToLocalPointInRectangle (transform.parent.GetComponent<RectTransform>(),Input.mousePosition,null,out rect_pos);
	   pointer_trs.anchoredPosition = rect_pos;
        if(Input.GetMouseButtonDown(0))
           pointer.sprite = hand_click;
        if(Input.GetMouseButtonUp(0))
           pointer.sprite = hand_norm;
        if(Input.GetKeyDown(KeyCode.Escape))
          Cursor.visible = true;
}
}
