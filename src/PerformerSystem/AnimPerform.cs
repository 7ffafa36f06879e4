/*
 * Passes animator state callbacks into the Perform lifecycle. On enter, the three-phase animation
 * type first clears the exit trigger on every animator of the performer, then the performer is
 * told and the internal enter runs. Exit runs the internal exit before telling the performer, and
 * update turns normalized time into time along the default length.
 */
using UnityEngine;

namespace Utility.GameSystem.PerformerSystem
{
    public class AnimPerform : Perform
    {
        public void OnEnter(AnimatorStateInfo stateInfo)
        {
            switch (Setting.SettingObject.animType)
            {
                case PerformSetting.AnimTypes.ThreePhase:
                    // A Unity trigger stays set until a transition uses it, so an exit trigger
                    // left over from an earlier action could end this state at once.
                    foreach (var animator in PerformerInternal.AnimatorList)
                    {
                        animator.ResetTrigger("ExitActionTrigger");
                    }

                    break;
                case PerformSetting.AnimTypes.Simple:
                default:
                    break;
            }

            ((IPerformerInternal)Performer).OnEnterAnimPerform(this);
            InternalEnter();
        }

        public void OnExit(AnimatorStateInfo stateInfo)
        {
            InternalExit();
            ((IPerformerInternal)Performer).OnExitAnimPerform(this);
        }

        public void OnUpdate(AnimatorStateInfo stateInfo)
        {
            // For example, a normalizedTime of 0.5 with a DefaultLength of 2 gives 1. On a looping
            // state normalizedTime keeps rising past 1, so curLength rises past DefaultLength as
            // well.
            float curLength = stateInfo.normalizedTime * Setting.DefaultLength;
            InternalUpdate(curLength);
        }
    }
}
