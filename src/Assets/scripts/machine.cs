/*
 * Serializable save records for a built machine: per-part arrays matched by index, giving each
 * part's type, position, rotation, parent reference and id, plus its custom buttons and delay
 * settings.
 */
using UnityEngine;

[System.Serializable]
class Delay
{
    public bool en_delay;
    public float delay_time;
    public float doing_time;
}

[System.Serializable]
class machine
{
    public string build_name;
    public int obj_count;
    public string[] object_tupe;
    public float[] obj_pos_x;
    public float[] obj_pos_y;
    public float[] obj_pos_z;
    public float[] obj_rot_x;
    public float[] obj_rot_y;
    public float[] obj_rot_z;
    public int[] chaild_of;
    public string[] block_id;
    public int custom_buttons_count;
    public CustomButton[] buttons;
    public Delay[] delay;
}
