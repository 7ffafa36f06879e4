/*
 * Forwards Animator state enter, update and exit callbacks to the perform that the Performer finds
 * under performKey. The lookup goes from the Animator to its PerformerAnimator, then to the
 * Performer, then to that perform.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
  public class PerformerAnimatorStateScript : StateMachineBehaviour
  {
    public string performKey;

    private bool m_inited;
    private PerformerAnimator m_performerAnimator;
    private Performer m_performer;
    private Perform m_perform;

    /// <summary>
    /// Resolves the perform only once per behaviour instance, so changing performKey later has no
    /// effect. A PerformerAnimator must sit on the Animator's GameObject.
    /// </summary>
    private void Init(Animator animator)
    {
      if (m_inited) return;
      m_inited = true;
      m_performerAnimator = animator.GetComponent<PerformerAnimator>();
      m_performer = m_performerAnimator.performer;
      m_perform = m_performer.GetAnimPerform(performKey);
    }

    /// <summary>
    /// Only enter runs Init, so update and exit rely on an earlier enter. The perform must be an
    /// AnimPerform, or the cast throws.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      Init(animator);
      ((AnimPerform) m_perform).OnEnter(stateInfo);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      ((AnimPerform) m_perform).OnUpdate(stateInfo);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
      ((AnimPerform) m_perform).OnExit(stateInfo);
    }
  }
}
