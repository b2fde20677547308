using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс позволяет определять положения объекта в сцене в зависимости от пропорций экрана
/// </summary>
public class CustomScreenPlacement : MonoBehaviour    
{
    /// <summary>
    /// Класс описывает геометрию объекта сцены по пропорции экрана
    /// </summary>
    [System.Serializable]
    public class PlacementEntry
    {
        /// <summary>
        /// Уточнение платформы, определение будет работать только для платформы описанной в если это значение, при значении
        /// SimplePlatform.Absolute определение будет определяться пропорцией экрана
        /// </summary>
        public SceneLoader.SimplePlatform PlatformSpecific;
        /// <summary>
        /// Описываемая пропорция экрана
        /// </summary>
        public float ScreenAspectRatio = 1f;
        /// <summary>
        /// Позиция объекта
        /// </summary>
		public Vector3 Position = Vector3.zero;
        /// <summary>
        /// Масштаб объекта
        /// </summary>
		public Vector2 Scaling = Vector2.one;
		/// <summary>
		/// Поворот
		/// </summary>		
		public Vector3 Rotation = Vector3.zero;

		/// <summary>
		/// Принудительное вкл/выкл состояния элемента
		/// </summary>
		public bool EdState = true;

		/// <summary>
		/// Метод задает трансформу объекта геометрию из описываемой записи
		/// </summary>
		/// <param name="transform">
		/// Трансформ объекта
		/// </param>
		/// <param name="entry">
		/// Описание геометрии
		/// </param>
		public static void Apply(Transform transform, CustomScreenPlacement.PlacementEntry entry)
		{
			transform.position = entry.Position;
			transform.localScale = new Vector3(entry.Scaling.x, entry.Scaling.y, 1);
			transform.rotation = Quaternion.Euler(entry.Rotation);
		}
    }

    /// <summary>
    /// Список конфигураций для объекта
    /// </summary>
    public List<PlacementEntry> Entries;

    Vector3 m_initialPosition;
    Vector2 m_initialScaling;
    Quaternion m_initialRotation;
    float m_lastAspect;

    /// <summary>
    /// Сохранение начального состояния трансформы объекта
    /// </summary>
    void Start()
    {
        m_initialPosition = transform.position;
        m_initialScaling = transform.localScale;
        m_initialRotation = transform.rotation;
		
		RelocateForCurrentState();
    }
	
	void Update()
	{
		RelocateForCurrentState();
	}

    /// <summary>
    /// Проверяет соответсвует ли указанная платформа текущей
    /// </summary>
    /// <param name="platform">
    /// платформа
    /// </param>
    /// <returns>
    /// A <see cref="System.Boolean"/>
    /// </returns>
    bool IsCurrentPlatform(SceneLoader.SimplePlatform platform)
    {
        if (platform == SceneLoader.SimplePlatform.Absolute)
            return true;

        bool result = false; // Значение по умолчанию

        Dictionary<SceneLoader.SimplePlatform, RuntimePlatform[]> map = new Dictionary<SceneLoader.SimplePlatform, RuntimePlatform[]>()
                                                 {
                                                    {SceneLoader.SimplePlatform.PC, new [] { RuntimePlatform.WindowsPlayer, RuntimePlatform.OSXPlayer } },
                                                    {SceneLoader.SimplePlatform.Android, new [] { RuntimePlatform.Android } },
                                                    {SceneLoader.SimplePlatform.iOS, new [] { RuntimePlatform.IPhonePlayer } },
                                                    {SceneLoader.SimplePlatform.AllMobile, new [] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer } },
                                                 };
        RuntimePlatform[] platformArray;
        if (map.TryGetValue(platform, out platformArray))
            result = System.Array.Exists(platformArray, p => p == Application.platform);
        else // Вариант не описан или не соответствует
            result = false;

        return result;
    }

    /// <summary>
    /// Метод определяет какие параметры позиции принять а какие нет в зависимости от проперций экрана.
    /// </summary>
    void RelocateForCurrentState()
    {
		// Пытаемся отобрать спец. для платформы варианты позиций объекта  
		var specificPlatformEntry = Entries.Find(e => e.PlatformSpecific != SceneLoader.SimplePlatform.Absolute && IsCurrentPlatform(e.PlatformSpecific));
		if(specificPlatformEntry != null)
		{
			// Спец. вариант найден - применяем согласно нему.
			PlacementEntry.Apply(this.transform, specificPlatformEntry);
			return;
		}
			
        // Если платформо-независимый вариант, то выбираем вариант расположения согласно пропорции текущего экрана.
        float currentAspect = (float)Screen.width / (float)Screen.height;
        if (m_lastAspect == currentAspect) // Пропорция экрана не изменилась - ничего не делаем
            return;

        gameObject.SendMessage("OnBeforeRelocated", SendMessageOptions.DontRequireReceiver);
        
        m_lastAspect = currentAspect;
        
        // Выбираем вариант подходящий к пропорции
        float eps = 0.1f;
        PlacementEntry foundEntry = Entries.Find(e => e.PlatformSpecific == SceneLoader.SimplePlatform.Absolute && Mathf.Abs(currentAspect - e.ScreenAspectRatio) <= eps);
        if (foundEntry != null)
			PlacementEntry.Apply(this.transform, foundEntry);
        else // не нашли - восстанавливаем начальное расположение
        {
            transform.position = m_initialPosition;
            transform.localScale = new Vector3(m_initialScaling.x, m_initialScaling.y, 1);
            transform.rotation = m_initialRotation;
        }
		
		gameObject.SendMessage("OnRelocated", SendMessageOptions.DontRequireReceiver);
    }

}
