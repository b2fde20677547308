/*
 * Plays animations on the sender. A sprite clip named by SpriteAnimationName is played on
 * exSpriteAnimation. Then either a SmoothMoves BoneAnimation clip is played or, if there is none,
 * a Unity Animation clip, using Play, CrossFade or Blend according to HowPlay. Each completion
 * wait runs as a coroutine on the shared CoroutineHost and increments m_animCounter.
 * OnAnimationDone fires when the last wait ends without a break. m_startedAnimations holds the
 * components that are still being watched. New requests are ignored while any wait is counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmoothMoves;
using UnityEngine;

[ComponentDescription(Name="Play Animation")]
public class ActionPlayAnimation : ActionBase {

    public enum PlayType {
        Play,
        CrossFade,
        Blend,
    }

    public string AnimationName = string.Empty;
    public WrapMode AnimationWrapMode = WrapMode.Once;
    public string SpriteAnimationName = string.Empty;
    public bool PlayOnChildren = true;
    public PlayType HowPlay;

    /// <summary>
    /// Counts the WaitAnimation_Routine coroutines still running; any nonzero value blocks
    /// DoActionImpl.
    /// </summary>
    private int m_animCounter;

    /// <summary>
    /// Makes every running wait exit without raising OnAnimationDone; each wait clears it as it
    /// exits.
    /// </summary>
    private bool m_isBreaked;

    public EventPoint OnAnimationDone = new EventPoint();
    private List<Component> m_startedAnimations = new List<Component>();

    protected override void DoActionImpl(GameObject sender) {
        if (m_animCounter > 0) {
            return;
        }
        // The animations are played on the sender, not on TargetObject.
        PlayAnimationForObject(sender);
    }

    private void PlayAnimationForObject(GameObject targetObject) {
        m_animCounter = 0;
        var spriteAnimation = targetObject.GetComponent<exSpriteAnimation>();
        if (spriteAnimation != null && !string.IsNullOrEmpty(SpriteAnimationName)) {
            spriteAnimation.Play(SpriteAnimationName);
            m_startedAnimations.Add(spriteAnimation);
            // The sprite wait starts whether or not anything listens to OnAnimationDone, unlike
            // the bone and Animation waits below. It runs on the CoroutineHost singleton, so its
            // lifetime depends on that host rather than on this component.
            Singleton<CoroutineHost>.Instance.StartCoroutine(WaitAnimation_Routine(targetObject, () => {
                var res = spriteAnimation.IsPlaying(SpriteAnimationName);
                if (!res) {
                    m_startedAnimations.Remove(spriteAnimation);
                }
                return !res;
            }));
        }
        var boneAnim = targetObject.GetComponent<BoneAnimation>();
        if (boneAnim != null) {
            var clipName = AnimationName;
            if (string.IsNullOrEmpty(clipName)) {
                Debug.LogWarning(Logs.Fmt("When using 'Play Animation' with SmoothMoves.BoneAnimation Animation Name must be specified !  [{0}]", targetObject));
                // Returning here also skips the Animation branch, although any sprite animation
                // has already been started.
                return;
            }
            boneAnim[clipName].wrapMode = AnimationWrapMode;
            switch (HowPlay) {
            case PlayType.Play:
                    boneAnim.Play(clipName);
                    break;
            case PlayType.CrossFade:
                    boneAnim.CrossFade(clipName);
                    break;
            case PlayType.Blend:
                    boneAnim.Blend(clipName);
                    break;
            }
            // A completion wait is started only when actions are attached to OnAnimationDone.
            if (OnAnimationDone.AttachedActions.Count > 0) {
                try {
                    m_startedAnimations.Add(boneAnim);
                    Singleton<CoroutineHost>.Instance.StartCoroutine(WaitAnimation_Routine(targetObject, () => {
                        var res = boneAnim.IsPlaying(clipName);
                        if (!res) {
                            m_startedAnimations.Remove(boneAnim);
                        }
                        return !res;
                    }));
                } catch (Exception) {
                    Debug.LogWarning(string.Format("Can't start coroutine for waiting for animation - possible object is inactive [{0}]", gameObject.name));
                }
            }
        } else {
            var anim = targetObject.GetComponent<Animation>();
            if (anim != null) {
                var clipName = AnimationName;
                // With no AnimationName, the Animation component's default clip is used; if
                // neither exists, nothing plays.
                if (string.IsNullOrEmpty(clipName) && anim.clip != null) {
                    clipName = anim.clip.name;
                }
                if (!string.IsNullOrEmpty(clipName)) {
                    anim[clipName].wrapMode = AnimationWrapMode;
                    switch (HowPlay) {
                    case PlayType.Play:
                            anim.Play(clipName);
                            break;
                    case PlayType.CrossFade:
                            anim.CrossFade(clipName);
                            break;
                    case PlayType.Blend:
                            anim.Blend(clipName);
                            break;
                    }
                    if (OnAnimationDone.AttachedActions.Count > 0) {
                        try {
                            m_startedAnimations.Add(anim);
                            Singleton<CoroutineHost>.Instance.StartCoroutine(WaitAnimation_Routine(targetObject, () => {
                                var res = anim.IsPlaying(clipName);
                                if (!res) {
                                    m_startedAnimations.Remove(anim);
                                }
                                return !res;
                            }));
                        } catch (Exception) {
                            Debug.LogWarning(string.Format("Can't start coroutine for waiting for animation - possible object is inactive [{0}]", gameObject.name));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the break flag only when waits are running and at least one of the given components is
    /// still being watched. For example, if boneAnim is being watched and only another component is
    /// passed in, nothing happens.
    /// </summary>
    private void BreakAnimations(List<Component> stoppedAnimations) {
        if (m_animCounter == 0 || m_startedAnimations.Count == 0) {
            return;
        }
        var anyStarted = false;
        foreach (var component in stoppedAnimations) {
            if (m_startedAnimations.Contains(component)) {
                anyStarted = true;
                break;
            }
        }
        if (!anyStarted) {
            return;
        }
        if (m_animCounter > 0) {
            m_isBreaked = true;
        }
    }

    /// <summary>
    /// StartCoroutine runs this body up to the first yield immediately, so the counter rises before
    /// PlayAnimationForObject returns. The first completion check happens only at the end of the
    /// frame.
    /// </summary>
    private IEnumerator WaitAnimation_Routine(GameObject targetObject, Func<bool> animationDone) {
        m_animCounter += 1;
        yield return new WaitForEndOfFrame();

        while (!animationDone() && !m_isBreaked) {
            yield return null;
        }
        m_animCounter -= 1;
        // For example, a sprite wait and a bone wait make the counter 2. The sprite wait finishing
        // drops it to 1 with no event; the bone wait finishing drops it to 0 and raises
        // OnAnimationDone.
        if (!m_isBreaked && m_animCounter == 0) {
            OnAnimationDone.Raise(targetObject);
        }
        m_isBreaked = false;
    }
}
