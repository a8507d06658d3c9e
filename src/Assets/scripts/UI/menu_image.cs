/*
 * Plain data for one menu entry: preview object, category, cost, purchase flags, sprite and
 * identifiers, with no behaviour.
 */
using UnityEngine;

public class menu_image : MonoBehaviour {
  public GameObject obj_prewiev;
  public int category_index;
  public int cost;
  public bool bayed;
  public bool silver;
  public string index;
  public Sprite img;
  public string block_id;
  public bool is_from_base;
  public int my_id;
  public bool need_bolt = true;
}
