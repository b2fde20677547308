/*
 * A touchable bird that holds one bubble, fades that bubble in and out, and reports touches to the
 * Game01 singleton. At the end it flies off screen and destroys itself. SetBubble must run before
 * ShowBubble, HideBubble or BubbleName, since they all use the assigned bubble.
 */
using System;
using UnityEngine;

public class Bird01 : MonoBehaviour
{
    public Transform BubblePoint;

    Bubble01 m_bubble;
    /// <summary>
    /// True from the start of a fade-in until a fade-out has finished, so Touched ignores a bird
    /// whose bubble is visible or still fading.
    /// </summary>
    bool m_bubbleIsShowed;

    public string BubbleName { get { return m_bubble.Name; } }

    // Use this for initialization
    void Start()
    {
        Utils.SetupDefaultCollider(gameObject);
    }

    public void SetBubble(Bubble01 bubble)
    {
        m_bubble = bubble;
        m_bubble.transform.parent = transform;
        m_bubble.transform.localPosition = BubblePoint.transform.localPosition;
        // Starts fully transparent; ShowBubble fades it to white.
        Utils.SetColor(m_bubble.gameObject, Utils.Transparent);
    }

    public void ShowBubble()
    {
        if (m_bubbleIsShowed)
        {
            return;
        }

        StartCoroutine(MotionHelper.ChangeColor(Utils.Transparent, Color.white, 0.3f, Utils.SetColor_Action(m_bubble.gameObject)));
        m_bubbleIsShowed = true;
    }

    public void HideBubble()
    {
        if (!m_bubbleIsShowed)
        {
            return;
        }

        // The flag clears only when the 0.3 s fade ends, so the bird cannot be touched again while
        // it is fading out.
        Utils.DoAfter(this, MotionHelper.ChangeColor(Color.white, Utils.Transparent, 0.3f, Utils.SetColor_Action(m_bubble.gameObject)),
                          () => m_bubbleIsShowed = false);
    }

    void Touched()
    {
        if (m_bubbleIsShowed)
        {
            return;
        }

        Singleton<Game01>.Instance.TouchBird(this);
    }

    public void FlyAway()
    {
        // Turns off touches during the flight.
        collider.enabled = false;
        gameObject.GetComponent<SmoothMoves.BoneAnimation>().Play("Ptica_Letit");

        // Target x is random within half the screen width on either side of zero; y is half the
        // screen height plus 100.
        Vector3 position = new Vector3(
            UnityEngine.Random.Range(-Screen.width / 2f, Screen.width / 2f),
            Screen.height / 2f + 100f,
            transform.position.z);

        // The bird is destroyed after the two-second move.
        Singleton<iTweenGlobal>.Instance.MoveTo(gameObject, position, new TweenData { Time = 2f },
            () => Destroy(gameObject));
    }
}
