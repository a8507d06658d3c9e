/*
 * On a NewParent message, builds a looping legacy clip that moves the child owheel out along local
 * X by m_value and back over moution_time, then plays it. Only the line/X setting adds a curve.
 */
using UnityEngine;

public class moution_controller : MonoBehaviour {
private Animation anim;

public moution_type m_type;

public moution_dir m_dir;

public float m_value;

public float moution_time = 2f;

private Transform moution_shtock;

void Awake()
  {
      anim = GetComponent<Animation>();
      moution_shtock = transform.Find("owheel");
  }
void NewParent()
{
  print ("go");
   AnimationClip newClip = new AnimationClip();
   newClip.ClearCurves();
   newClip.legacy = true;
   newClip.wrapMode = WrapMode.Loop;
  if(m_type == moution_type.line)
     if(m_dir == moution_dir.X)
     {
       AnimationCurve curve = new AnimationCurve();
       Keyframe keyframe;
       keyframe = new Keyframe(0, moution_shtock.localPosition.x,1,1);
       curve.AddKey (keyframe);
       // Example: with moution_time 2 and m_value 0.5 from x=1, x reaches 1.5 at 1 s and returns
       // to 1 at 2 s.
       keyframe = new Keyframe(moution_time/2, moution_shtock.localPosition.x + m_value,1,1);
       curve.AddKey (keyframe);
       keyframe = new Keyframe(moution_time, moution_shtock.localPosition.x,1,1);
       curve.AddKey (keyframe);
       newClip.SetCurve("owheel", typeof(Transform), "localPosition.x", curve);
     }
       // Runs for every type and direction, so other settings add a clip with no curves.
       anim.AddClip(newClip,"moution");
       anim.Play("moution");
}
}
