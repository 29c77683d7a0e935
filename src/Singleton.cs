using UnityEngine;

/// <summary>
/// Subclasses that override Awake or OnDestroy must call the base method, or Instance is never set
/// or cleared.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	// Статическая ссылка на экземпляр нашего объекта
	private static T instance;
	
	// Стандартный набор свойств для синглтонов
	public static T Instance {
		get { return instance; }
	}
	public static bool IsInitialized {
		get { return instance != null; }
	}

    protected virtual void Awake()
    {
        // Если instance ещё не был установлен, делаем этот объект синглтоном
        if (instance != null) {
            // The duplicate is only logged, not destroyed; Instance keeps pointing at the first
            // object.
            Debug.LogErrorFormat("[Singleton] Trying to instantiate a second instance of singleton class {0}", GetType().Name);
		} else {
            instance = (T) this;
        }
	}

    // Деструктор синглтонов, сбрасывает instance на null
    protected virtual void OnDestroy() {
        // Destroying a duplicate leaves the registered instance in place.
        if (instance == this) {
            instance = null;
        }
    }
}
