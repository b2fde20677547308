/// <summary>
/// Runs coroutines that must not depend on their caller's life
/// </summary>
[PersistentSingleton]
public class CoroutineHost : Singleton<CoroutineHost>
{
}
