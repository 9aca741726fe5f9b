/*
 * One selectable level button in a pack; its levelName comes from the tgtScene of a SceneLoadLevel
 * that Awake finds among its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSelectPackItem : MonoBehaviour
{
    [SerializeField] Image iconImage;
    [SerializeField] Image labelImage;
    [SerializeField] Image higawariImage;

    Button button;
    SceneLoadLevel loadLevel;

    public string levelName { get { return loadLevel.tgtScene; } }

    void Awake()
    {
        button = GetComponentInChildren<Button>();
        loadLevel = GetComponentInChildren<SceneLoadLevel>();
    }

    public void Initialize(bool available)
    {
        // Disables only the Button component, so locked items stay visible with a brown tint and a
        // faded label, and the icon keeps its own alpha.
        button.enabled = available;
        iconImage.color = (available) ? new Color(1f, 1f, 1f, iconImage.color.a) : new Color(0.7f, 0.5f, 0.2f, iconImage.color.a);
        labelImage.color = (available) ? Color.white : new Color(1, 1, 1, 0.3f);
    }

    public void InitializeDailyContent()
    {
        if(higawariImage != null)
        {
            higawariImage.enabled = true;
        }
    }
}
