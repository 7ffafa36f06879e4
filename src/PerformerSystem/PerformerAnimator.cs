/*
 * Pairs an Animator with the Performer that its state scripts forward to.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
  public class PerformerAnimator : MonoBehaviour
  {
    public Performer performer;
    public Animator animator;
  }
}
