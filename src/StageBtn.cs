/*
 * Holds the flag sprite, button sprite and name label of a stage button.
 */
using UnityEngine;

public class StageBtn : MonoBehaviour
{
    public UISprite flag;
    public UISprite btn;
    public UILabel stageName;
}
