/*
 * Contract for objects that receive animator state enter, exit and update calls, each with state
 * info and layer index.
 */
using UnityEngine;

namespace Melmera
{
    public interface IAnimationController
    {
        void OnStateEnter(AnimatorStateInfo stateInfo, int layerIndex);
        void OnStateExit(AnimatorStateInfo stateInfo, int layerIndex);
        void OnStateUpdate(AnimatorStateInfo stateInfo, int layerIndex);
    }
}
