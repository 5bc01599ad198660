/*
 * Shows the details of one collection item when a menu button asks for them. The component listens
 * to the static MenuBtn.OnMenuBtn event from Awake until OnDestroy. When a to_collection_info
 * event arrives, its parameter is taken as the item number. That number sets the item sprite, the
 * grade sprite, the upper-cased name and a localized description.
 */
using UnityEngine;

public class CollectionInfoController : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public UISprite compSpr;
    public UISprite rankSpr;

    /// <summary>
    /// Every menu button event reaches this handler, but it acts only on to_collection_info. The
    /// parameter must be a boxed int, or the unboxing cast throws.
    /// </summary>
    void ev_menuBtn(MenuBtnType type, object parameter)
    {
        if (type == MenuBtnType.to_collection_info)
        {
            setElements((int)parameter);
        }
    }

    void Awake()
    {
        // Subscribing here and removing the handler in OnDestroy keeps the static event from
        // calling into a destroyed component.
        MenuBtn.OnMenuBtn += ev_menuBtn;
    }

    void OnDestroy()
    {
        MenuBtn.OnMenuBtn -= ev_menuBtn;
    }

    /// <summary>
    /// The number i drives all four UI elements. The grade sprite goes through
    /// Values.CompGradeFromNum first, so two items with the same grade share a rank sprite.
    /// </summary>
    private void setElements(int i)
    {
        compSpr.spriteName = Strings.SpriteNames.Comp(i);
        rankSpr.spriteName = Strings.SpriteNames.CompGrade(Values.CompGradeFromNum(i));
        nameLabel.text = Strings.CompNameFromNum(i).ToUpper();
        
        // Numbers outside 1 to 22 match no case and keep this initial key.
        string descKey = string.Empty;
        switch (i)
        {
            case 1:
                descKey = "Increases Yellow Coin Score";
                break;
            case 2:
                descKey = "Increases Powerup Duration";
                break;
            case 3:
                descKey = "Increases Wing Duration";
                break;
            case 4:
                descKey = "Increases Blue Coin Score";
                break;
            case 5:
                descKey = "Increases Coins Score";
                break;
            case 6:
                descKey = "Increases Red Coin Score";
                break;
            case 7:
                descKey = "Increases Exp Earned";
                break;
            case 8:
                descKey = "Increases Magnet Duration";
                break;
            case 9:
                descKey = "Increases Character Speed";
                break;
            case 10:
                descKey = "Increases All Powerups Duration";
                break;
            case 11:
                descKey = "Increases All Coins Score";
                break;
            case 12:
                descKey = "Chance to get 1000m Dash per day";
                break;
            case 13:
                descKey = "Chance to get Double Exp per day";
                break;
            case 14:
                descKey = "Chance for Wings Duration x2";
                break;
            case 15:
                descKey = "Chance to get a free Random Booster per day";
                break;
            case 16:
                descKey = "Chance to get 10000 Coins per day";
                break;
            case 17:
                descKey = "Chance for Red Coins Score x2 in the game";
                break;
            case 18:
                descKey = "Chance for EXPx2 in the game";
                break;
            case 19:
                descKey = "Chance for Character Speed x2 in the game";
                break;
            case 20:
                descKey = "Chance to get Wings per day";
                break;
            case 21:
                descKey = "Chance for Powerups Duration x2 in the game";
                break;
            case 22:
                descKey = "Chance for All coins score x2 in the game";
                break;
        }

        // The English sentence chosen above is used as a lookup key, so the text shown comes from
        // Localization.instance rather than from the literal itself.
        descLabel.text = Localization.instance.Get(descKey);
    }
}
