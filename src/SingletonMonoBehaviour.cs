/*
 * Gives each MonoBehaviour subclass T a single static instance. The first object to Awake claims
 * the slot, later duplicates remove themselves, and Instance searches the scene when the slot is
 * empty.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    #region instance
    protected static T instance;
    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                // Only active objects are found, and with none, Instance returns null after the
                // warning.
                instance = (T)FindObjectOfType(typeof(T));
                if(instance == null)
                {
                    Debug.LogWarning(typeof(T) + " is nothing");
                }
            }

            return instance;
        }
    }
    #endregion

    #region MonoBehaviour lifecycle
    protected virtual void Awake()
    {
        CheckInstance();
    }
    #endregion

    #region function
    /// <summary>
    /// インスタンスのチェック.
    /// </summary>
    /// <returns>処理を続けていいか.</returns>
    protected virtual bool CheckInstance()
    {
        if (instance == null)
        {
            instance = (T)this;
            return true;
        }
        else if (Instance == this)
        {
            return true;
        }

        // A duplicate removes only its own component unless the subclass overrides
        // destroyGameObject to return true, which removes the whole GameObject.
        if (destroyGameObject)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
        return false;
    }
    #endregion

    #region protected
    
    /// <summary>
    /// 他のシーンを読み込んだ時に、破棄するか.
    /// </summary>
    protected virtual bool destroyGameObject { get { return false; } }

    #endregion
}
