/*
 * Spawns copies of obstacle templates at random intervals, moving each with iTween from its
 * BirthPoint to its EndPoint and destroying it on arrival, and separately raises OnProgress every
 * ProgressStepTime seconds. Both loops are coroutines that restart themselves, so they run until
 * StopAllCoroutines. Templates are picked from a shuffled index queue, so each appears once per
 * round before any repeats. Spawning begins on Page.StartTellerIsDone, and a RestartGame event
 * clears, reshuffles and starts both loops again. Live obstacles are always found through the
 * Respawn tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Action = System.Action;
using Object = UnityEngine.Object;

[UserComponent("ПАРАМЕТРЫ КОНТРОЛЛЕРА ПРЕПЯТСТВИЙ")]
[ComponentDescription(Name = "Obstacle Object Logic")]
public class CObstacleLogic : ComponentBase
{
    [Serializable]
    public class ObstacleObjectData
    {
        public GameObject Obj;
        public Transform BirthPoint;
        public Transform EndPoint;
    }

    [SerializeField]
    public List<ObstacleObjectData> Obstacles;
    [UserProperty("Скорость движения")]
    public float MoveSpeed;
    [UserProperty("Частота появления препятствий Max")]
    public float ObstacleFreqMax;
    [UserProperty("Частота появления препятствий Min")]
    public float ObstacleFreqMin;
    public float ProgressStepTime;

    public EventPoint OnProgress = new EventPoint();

    /// <summary>
    /// Only the progress loop checks this flag; the spawn loop keeps running until its coroutine is
    /// stopped.
    /// </summary>
    bool m_gameStopped;
    /// <summary>
    /// The front entry is used for each spawn, and the queue is refilled and reshuffled once empty.
    /// </summary>
    List<int> m_indexesObstacle = new List<int>();

    void Start()
    {
        for (int i = 0; i < Obstacles.Count; i++)
        {
            m_indexesObstacle.Add(i);
        }
        m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);
    }

    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }

    void StopGame()
    {
        m_gameStopped = true;
        StopAllCoroutines();
    }

    void StopGameWithRemoveObstacle()
    {
        m_gameStopped = true;
        StopAllCoroutines();
        // Clones keep the template's tag, so this finds every spawned obstacle.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var go in gos)
        {
            Object.Destroy(go);        
        }
    }

    IEnumerator WaitForProgressStepTime()
    {
        yield return new WaitForSeconds(ProgressStepTime);
        // A stop that arrives during the wait ends the loop without raising progress.
        if (!m_gameStopped)
        {
            OnProgress.Raise(gameObject);
            StartCoroutine(WaitForProgressStepTime());
        }
    }

    IEnumerator WaitForObstacleBirth()
    {
        // A new random wait in seconds is drawn each time, so ObstacleFreqMin and ObstacleFreqMax
        // are intervals, not rates.
        yield return new WaitForSeconds(UnityEngine.Random.Range(ObstacleFreqMin, ObstacleFreqMax));

        ObstacleMove();
        StartCoroutine(WaitForObstacleBirth());
    }

    void ObstacleMove()
    {
        // Obstacles must not be empty, or the queue has no front entry to read.
        var info = Obstacles[m_indexesObstacle[0]];
        var go = (GameObject)Instantiate(info.Obj, info.BirthPoint.position, info.Obj.transform.rotation);
        // The clone is activated explicitly because it copies the template's active state.
        go.SetActive(true);
        // On arrival iTween calls OnObstacleMoveComplete on this object and passes the clone,
        // which is then destroyed.
        iTween.MoveTo(go, Utils.Hash("position", info.EndPoint, "speed", MoveSpeed * 1050, "easetype", iTween.EaseType.linear, "oncomplete", "OnObstacleMoveComplete", "force_ignore_physics", true, "oncompletetarget", gameObject, "oncompleteparams", go));
        
        m_indexesObstacle.RemoveAt(0);
        // For example, with three templates, each one appears once in every round of three spawns.
        if (m_indexesObstacle.Count == 0)
        {
            for (int i = 0; i < Obstacles.Count; i++)
            {
                m_indexesObstacle.Add(i);
            }
            m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);
        }
    }

    void OnObstacleMoveComplete(GameObject sender)
    {
        Destroy(sender);
    }

    /// <summary>
    /// Obstacles are paused rather than destroyed, so ResumeMoving can continue them from where
    /// they stopped.
    /// </summary>
    void StopMoving()
    {
        StopAllCoroutines();

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var go in gos)
        {
            iTween.Pause(go);
        }
    }

    void ResumeMoving()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var go in gos)
        {
            iTween.Resume(go);
        }

        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        StopAllCoroutines();

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var go in gos)
        {
            Object.Destroy(go);
        }

        // Clearing first keeps the refill from adding to indexes left over from the last round.
        m_indexesObstacle.Clear();
        for (int i = 0; i < Obstacles.Count; i++)
        {
            m_indexesObstacle.Add(i);
        }
        m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);

        m_gameStopped = false;
        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }

    [GEvents.EventHandler]
    void OnStopGame(ActionStopGame.StopGame ev)
    {
        // Unlike StopGame, this leaves m_gameStopped unchanged.
        StopAllCoroutines();

        GameObject[] gos = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var go in gos)
        {
            Object.Destroy(go);
        }
    }

    [GEvents.EventHandler]
    void OnGameDone(Page.GameIsDone ev)
    {
        // Obstacles already moving keep their tweens and are destroyed when they arrive.
        StopAllCoroutines();
    }
}
