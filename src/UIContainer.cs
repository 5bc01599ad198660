/*
 * Context-menu commands that activate or deactivate the game object of each UIViewComponent in the
 * array, in array order.
 */
using UnityEngine;

public class UIContainer : MonoBehaviour
{
	public UIViewComponent[] components;

    [ContextMenu("Enable All")]
    void enableAll()
    {
        for (int i = 0; i < components.Length; ++i)
        {
            components[i].gameObject.SetActive(true);
        }
    }

    [ContextMenu("Disable All")]
    void disableAll()
    {
        for (int i = 0; i < components.Length; ++i)
        {
            components[i].gameObject.SetActive(false);
        }
    }
}
