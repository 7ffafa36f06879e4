/*
 * Lets a Performer be tried from the keyboard. Each frame it copies animSpeed into the performer's
 * TimeScale. Space enters the "Atk" action and Z exits it. Q enters "StateA" and W exits it. In
 * LateUpdate it spins the optional rot transform around Y.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
  public class PerformPreviewer : MonoBehaviour
  {
    public Performer performer;
    public float animSpeed = 1;
    public Transform target;
    public Transform rot;

    private void Update()
    {
      if (!performer)
        return;
      performer.TimeScale = animSpeed;
      if (Input.GetKeyDown(KeyCode.Space))
      {
        performer.EnterAction("Atk");
        Debug.Log("Atk");
      }

      if (Input.GetKeyDown(KeyCode.Z))
      {
        performer.ExitAction();
        Debug.Log("Z");
      }

      if (Input.GetKeyDown(KeyCode.Q))
      {
        performer.EnterState("StateA");
        Debug.Log("Q");
      }

      if (Input.GetKeyDown(KeyCode.W))
      {
        performer.ExitState("StateA");
        Debug.Log("W");
      }
    }

    private void LateUpdate()
    {
      if (rot)
      {
        // The angle is set from Time.time each frame, not added to, so the spin runs at 45 degrees
        // per second whatever the frame rate: for example, 90 degrees after 2 seconds.
        rot.eulerAngles = new Vector3(0, Time.time * 45, 0);
      }
    }
  }
}
