/*
 * Moves a UI touch marker with the finger or mouse that started it, then fades it out and destroys
 * it on release. enter stores the pointer id and the parent rect. Update follows the touch whose
 * fingerId matches, or the mouse when the id is 90, and converts screen points into the parent's
 * local space.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class click : MonoBehaviour {

    private Image img;
    private RectTransform rtr;
    private RectTransform clicks_gui;
    private Vector2 temp_button_pos;
    private float fade = 1f;
    /// <summary>
    /// 99 means no pointer is followed; 90 selects the mouse branch in Update.
    /// </summary>
    private int f_id = 99;

    void Awake()
    {
        img = GetComponent<Image>();
        rtr = GetComponent<RectTransform>();
    }

    void enter(int id)
    {
        // The parent rect is read here, so enter must run before Update can place the marker.
        clicks_gui = transform.parent.GetComponent<RectTransform>();
        f_id = id;
        img.color = new Color(1f,1f,1f,1f);
    }

    void Update()
    {
        foreach (Touch aTouch in Input.touches)
        {
            if (aTouch.fingerId == f_id)
            {
                // A null camera gives the screen-space overlay mapping.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(clicks_gui, new Vector2(aTouch.position.x, aTouch.position.y), null, out temp_button_pos);
                rtr.anchoredPosition = temp_button_pos;
                if (aTouch.phase == TouchPhase.Canceled || aTouch.phase == TouchPhase.Ended)
                {
                   f_id = 99;
                  StartCoroutine("exit");
                }
            }
        }
        if(f_id == 90)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(clicks_gui, new Vector2(Input.mousePosition.x, Input.mousePosition.y), null, out temp_button_pos);
            rtr.anchoredPosition = temp_button_pos;
            if(Input.GetMouseButtonUp(0))
            {
                f_id = 99;
                StartCoroutine("exit");
            }
        }
    }

    IEnumerator exit()
    {
        // 25 steps of 0.04 take alpha from 1 to 0 over at least 0.25 s.
        for(int i = 0;i < 25;i++)
        {
            fade -= 0.04f;
            img.color = new Color(1f,1f,1f,fade);
            yield return new WaitForSeconds(0.01f);
        }
        Destroy(gameObject);
    }
}
