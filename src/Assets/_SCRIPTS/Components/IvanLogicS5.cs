/*
 * Character side of the action-button game. Once the teller is done, it accepts one touched action
 * at a time, stores it and raises the matching state event. It ignores further touches until
 * ResetState is called. SetCurrentTrueAction and ResetState are private and are invoked by name,
 * as CActionButton does through SendMessage on its Personage. CheckCurrentAnswer compares the
 * stored touch with the true action.
 */
using UnityEngine;


[ComponentDescriptionAttribute(Name="Ivan Logic Component", WorkingScene="scene-05")]
[RequireComponent(typeof(AutoSubscriber))]
public class IvanLogicS5:ComponentBase
{
	public EventPoint OnStakeState = new EventPoint();
	public EventPoint OnLaughState = new EventPoint();
	public EventPoint OnHideState = new EventPoint();
	public EventPoint OnDanceState = new EventPoint();
	public EventPoint OnSoleState = new EventPoint();

        private bool m_startGame = false;

        /// <summary>
        /// NONE means free to accept a touch; any other value locks out touches until ResetState.
        /// </summary>
        private CActionButton.ActionTouch.ActionType m_currentState = CActionButton.ActionTouch.ActionType.NONE;
        private CActionButton.ActionTouch.ActionType m_currentTrueAction = CActionButton.ActionTouch.ActionType.NONE;

        [GEvents.EventHandler]
        private void OnMashaHided(Page.StartTellerIsDone ev)
        {
            m_startGame = true;
        }

        [GEvents.EventHandler]
        private void OnTouchActionButtons(CActionButton.ActionTouch ev)
        {
            if (!m_startGame)
                return;

            if (m_currentState != CActionButton.ActionTouch.ActionType.NONE)
                return;
            // A touch is stored whether or not it is correct; judging happens elsewhere.
            m_currentState = ev.TypeAction;
            PlayStateAnimation(m_currentState);
        }

        public bool CheckCurrentAnswer()
        {
            // Before any true action is set and any touch is made, both values are NONE, so this
            // returns true.
            return (m_currentTrueAction == m_currentState);
        }

        public bool IsStakeState()
        {
            return (m_currentTrueAction == CActionButton.ActionTouch.ActionType.STAKE);
        }

        private void SetCurrentTrueAction(CActionButton.ActionTouch.ActionType at)
        {
            m_currentTrueAction = at;
        }

        private void ResetState()
        {
            m_currentState = CActionButton.ActionTouch.ActionType.NONE;
        }

        private void PlayStateAnimation(CActionButton.ActionTouch.ActionType state)
        {
            // NONE matches no case, so no state event is raised for it.
            switch (state)
            {
                case CActionButton.ActionTouch.ActionType.STAKE:
                    OnStakeState.Raise(this.gameObject);
                    break;
                case CActionButton.ActionTouch.ActionType.LAUGH:
                    OnLaughState.Raise(this.gameObject);
                    break;
                case CActionButton.ActionTouch.ActionType.HIDE:
                    OnHideState.Raise(this.gameObject);
                    break;
                case CActionButton.ActionTouch.ActionType.DANCE:
                    OnDanceState.Raise(this.gameObject);
                    break;
                case CActionButton.ActionTouch.ActionType.SOLE:
                    OnSoleState.Raise(this.gameObject);
                    break;
            }
        }
}
