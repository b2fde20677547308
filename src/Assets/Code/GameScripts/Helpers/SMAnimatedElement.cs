using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Данный скрипт анимирует SmoothMoves ресурс, используя два спрайта - один из них является фиксированным,
/// а другой периодически накладывается поверх и затем убирается
/// </summary>
public class SMAnimatedElement : MonoBehaviour
{
    /// <summary>
    /// SmoothMoves анимация
    /// </summary>
    public SmoothMoves.BoneAnimation SMAnimation;
    /// <summary>
    /// AtlasManager для SmoothMoves анимации
    /// </summary>
    public SmoothMoves.TextureAtlas Atlas;
    /// <summary>
    /// Имя спрайта, что будет заменена при анимации
    /// </summary>
    public string TextureNameState1;
    /// <summary>
    /// Имя спрайта, что будет накладываться поверх Texture1 при анимации
    /// </summary>
    public string TextureNameState2;

    /// <summary>
    /// True while TextureNameState2 is swapped in over TextureNameState1. ChangeState flips it on
    /// every call.
    /// </summary>
    private bool m_stateChanged = false;

    /// <summary>
    /// Время, в течении которого будет отображаться спрайт с именем TextureName2
    /// </summary>
    public float DurationState = 0.3f;
    /// <summary>
    /// Минимальная пауза (в секундах) до первой анимации и между ними
    /// </summary>
    public float RandomPeriodMin = 2f;
    /// <summary>
    /// Максимальная пауза (в секундах) до первой анимации и между ними
    /// </summary>
    public float RandomPeriodMax = 5f;

    void Start()
    {
        // Random.Range with floats includes both ends, so the first pause lies between
        // RandomPeriodMin and RandomPeriodMax inclusive.
        StartCoroutine(WaitForRandomPeriod(UnityEngine.Random.Range(RandomPeriodMin, RandomPeriodMax)));
    }

    /// <summary>
    /// The two coroutines chain into each other without end: random pause, swap in state 2, wait
    /// DurationState, restore, new random pause.
    /// </summary>
    IEnumerator WaitForRandomPeriod(float period)
    {
        yield return new WaitForSeconds(period);

        ChangeState();

        StartCoroutine(WaitForDuration());
    }

    IEnumerator WaitForDuration()
    {
        yield return new WaitForSeconds(DurationState);

        ChangeState();

        StartCoroutine( WaitForRandomPeriod(UnityEngine.Random.Range(RandomPeriodMin, RandomPeriodMax)) );
    }

    void ChangeState()
    {
        if (!m_stateChanged)
        {
            // Both sprite names are looked up in the same atlas.
            SMAnimation.SwapTexture(Atlas.name, TextureNameState1, Atlas.name, TextureNameState2);
            m_stateChanged = true;
        }
        else
        {
            SMAnimation.RestoreTextures();
            m_stateChanged = false;
        }
    }
}
