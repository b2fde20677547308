using UnityEngine;



/// <summary>
/// Компонент логики морковки.
/// </summary>
/// 
/// Он контроллирует полет морковки, ее анимацию и прочее
/// 
[UserComponent("ПАРАМЕТРЫ МОРКОВКИ")]
[ComponentDescriptionAttribute(Name = "Carrot Logic", WorkingScene = "scene-08")]
public class CarrotLogic : ComponentBase {

	/// <summary>
	/// ShootPower scales both velocity components every frame, so it also scales the effect of G.
	/// With ShootPower 2 and G 10, the y speed falls by 20 units per second each second.
	/// </summary>
	[UserProperty("Сила начального импульса")] /// Скорость полета
	public float ShootPower;

	[UserProperty("Ускорение свободного падения (в пикселях)")] /// Ускорение свободного падения
	public float G;
	CarrotGenerator m_carrotGenerator; /// Ссылка на генератор морковок

	Vector3 m_flyingVector = Vector3.zero; /// Вектор полета морковки

	bool m_flyingMode; /// Находится ли морковка в полете?

	public EventPoint OnFly = new EventPoint();
	public EventPoint OnReprogress = new EventPoint();
	public EventPoint OnDestroy = new EventPoint();

	/// <summary>
	/// Установить генератор морковок
	/// </summary>
	/// <param name="carrotGenerator">Ссылка на генератор морковок</param>
	public void SetGenerator(CarrotGenerator carrotGenerator)
	{
		m_carrotGenerator = carrotGenerator;
	}


	private void Update() {
	
		/// Если мы в полете, то рассчитываем положение морковки
		if (m_flyingMode)
		{
			// Once the carrot leaves the camera view, OnReprogress is raised first so listeners
			// still see the object before the generator takes it back.
			Fly();
		    //check position -if it's not visible than recycle
		    if (!CheckPosition())
		    {
		        OnReprogress.Raise(gameObject);
		        m_carrotGenerator.RecycleCarrot(gameObject);
		    }
		}
	}


	private void OnTriggerEnter(Collider colliderInfo) {
		if (colliderInfo.gameObject.tag == "Bucket"){
			// Parenting to the bucket makes the carrot move with it. Clearing m_flyingMode stops
			// Fly and the off-screen recycle check in Update.
			transform.parent = colliderInfo.gameObject.transform;

			// The rotation started in Shoot loops forever, so it has to be stopped explicitly.
			iTween.Stop(gameObject); /// Останавливаем вращение морковки
			m_flyingMode = false; /// Выключаем режим полета
            OnDestroy.Raise(gameObject);
		}
	}


	/// <summary>
	/// Запуск морковки в полет
	/// </summary>
	private void Shoot(Vector3 flyingVector)
	{
		// This vector is a direction in ShootPower units. Fly multiplies it by ShootPower and
		// bends its y part by G.
		m_flyingVector = flyingVector;
	
		m_flyingMode = true; /// Включаем режим полета
		
		///Вращаем морковку
		iTween.RotateBy (gameObject, Utils.Hash(
			"amount",-Vector3.forward,
			"time",	1f,
			"easetype", iTween.EaseType.linear,
			"looptype", iTween.LoopType.loop
			));

        OnFly.Raise(gameObject);
	}


	/// <summary>
	/// Рассчет нового положения морковки
	/// 
	/// На основе уравнения :
	///  x  = x0 + v * t + a * t * t / 2
	/// </summary>
	private void Fly()
	{
		Vector3 pos = transform.position;
		
		pos.x = pos.x + m_flyingVector.x * ShootPower * Time.deltaTime;
		pos.y = pos.y + m_flyingVector.y * ShootPower * Time.deltaTime;
		
		// Velocity is updated after the position step, so each frame moves with the previous
		// frame's velocity.
		m_flyingVector.y = m_flyingVector.y - G * Time.deltaTime;
		
		
		transform.position = pos;
	}

    /// <summary>
    /// Проверка позиции. Если вышли за пределы камеры - уничтожаем
    /// </summary>

    bool CheckPosition()
    {
        Vector3 point = Camera.main.WorldToViewportPoint (transform.position);

        // Viewport coordinates run from 0 to 1. With the default camera rect (0,0,1,1), leaving by
        // any edge returns false. Only x and y are tested.
        if (!Camera.main.rect.Contains(point)) return false;

        return true;
    }

    [GEvents.EventHandler]
    void OnProgressDone(ProgressTextHelper.ProgressDone ev)
    {
    }

    void RecylceSelf()
    {
        m_carrotGenerator.RecycleCarrot(gameObject);
    }

	/// <summary>
	/// Сброс состояния объекта.
	/// </summary>
	public void Reset()
	{
		// A recycled carrot must start clean: white sprite, no bucket parent, not flying, zero
		// velocity.
		gameObject.GetComponent<exSprite>().color = Color.white;
		gameObject.transform.parent = null;
		m_flyingMode = false;
		m_flyingVector = Vector3.zero;
	}
}
