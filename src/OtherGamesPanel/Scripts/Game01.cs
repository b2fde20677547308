/*
 * Runs a pair-matching game. On start it creates two copies of every bubble prefab, shuffles them,
 * and gives one to each bird in the scene. Birds report touches through TouchBird, which remembers
 * the first touched bird and compares its bubble name with the second bird's. A match plays the
 * good sound, signals success, adds progress, and makes both birds hide their bubbles and fly
 * away. A mismatch plays the wrong sound and hides both bubbles so they can be picked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Game01 : Singleton<Game01>
{
    public List<GameObject> BubblesPrefabs;

    public SoundSource2 TouchBirdSound;
    public SoundSource2 GoodBirdsSound;
    public SoundSource2 WrongBirdsSound;

    /// <summary>
    /// First bird of the current pair, or null while waiting for a first touch.
    /// </summary>
    Bird01 m_firstBird;

    void InitializeBirds()
    {
        List<GameObject> randomBubbles = new List<GameObject>();

        BubblesPrefabs.ForEach(prefab =>
        {
            var bubble1go = (GameObject) Instantiate(prefab);
            bubble1go.name = Logs.Fmt("Bubble 1 - {0}", bubble1go.GetComponent<Bubble01>().Name);
            var bubble2go = (GameObject) Instantiate(prefab);
            bubble2go.name = Logs.Fmt("Bubble 2 - {0}", bubble2go.GetComponent<Bubble01>().Name);

            randomBubbles.Add(bubble1go);
            randomBubbles.Add(bubble2go);
        });
        randomBubbles = Randomizer.PermutateList(randomBubbles);

        var birds = (Bird01[])FindObjectsOfType(typeof(Bird01));
        // The scene needs exactly two birds per prefab; for example, 3 prefabs give 6 bubbles and
        // need 6 birds, otherwise this throws.
        if (birds.Length != randomBubbles.Count)
        {
            throw new BrokenLogicException("Birds and bubbles - bad count");
        }

        for (int i = 0; i < birds.Length; i++)
        {
            Bird01 bird = birds[i];
            bird.SetBubble(randomBubbles[i].GetComponent<Bubble01>());
        }
    }

	// Use this for initialization
    void Start()
	{
	    InitializeBirds();
	}

    public void TouchBird(Bird01 bird)
    {
        TouchBirdSound.Play();

        bird.ShowBubble();

        if (m_firstBird == null)
        {
            m_firstBird = bird;
        }
        else
        {
            var currentBird = m_firstBird;
            var newBird = bird;

            // Cleared before the delayed actions so the next touch starts a new pair; the locals
            // keep both birds for the closures.
            m_firstBird = null;

            if (currentBird.BubbleName == newBird.BubbleName)
            {
                Utils.DoWithDelay(this, 0.5f, () => GoodBirdsSound.Play());
                TellerIcon.IconAction.Good();
                GEvents.ActionEvent<ProgressTextHelper.ProgressAdd>.Call();

                // Order after the sound at 0.5 s: bubbles start fading at 0.6 s, and the birds fly
                // away at 0.75 s.
                Utils.DoWithDelay(this, 0.6f, () => { currentBird.HideBubble(); newBird.HideBubble(); });
                Utils.DoWithDelay(this, 0.75f, () =>
                                               {
                                                   currentBird.FlyAway();
                                                   newBird.FlyAway();
                                               });
            }
            else
            {
                Utils.DoWithDelay(this, 0.5f, () => WrongBirdsSound.Play());
                TellerIcon.IconAction.Wrong();

                Utils.DoWithDelay(this, 0.5f, () =>
                                              {
                                                  currentBird.HideBubble();
                                                  newBird.HideBubble();
                                              });
            }
        }
    }
}
