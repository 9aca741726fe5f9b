using UnityEngine;

public class JanitorRoom : MonoBehaviour
{
    public GameObject dirtDummy;
    public GameObject insideObject;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Resets the room for another pass: the dirt shows again and the object inside is removed.
    /// </summary>
    public void Repeated()
    {
        SpriteActivator.SetActiveSprite(dirtDummy, true);
        if (insideObject)
        {
            Destroy(insideObject);
        }

        Debug.Log("Room Repeated :" + gameObject.name);
    }
}
