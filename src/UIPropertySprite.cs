using UnityEngine;

public class UIPropertySprite : MonoBehaviour {
    public UIPropertyType property;

    private UISprite _sprite;


    // Use this for initialization
	void Start () {
        init();
        addListener();
	}

    void OnDestroy() {
        removeListener();
    }

    void addListener() {
        MenuController.OnPropertyChanged += onPropertyChanged;
    }

    void removeListener() {
        MenuController.OnPropertyChanged -= onPropertyChanged;
    }

    void init() {
        //get property
        object spriteProp = MenuController.GetInstance().GetProperty(property);

        // The sprite is fetched first, so a property that is not yet a string is shown on its
        // first change event.
        _sprite = GetComponent<UISprite>();
        if (!(spriteProp is string)) return;

        _sprite.spriteName = (spriteProp as string);
    }

    void onPropertyChanged(UIPropertyType type, object val) {
        if (type != property) return;

        _sprite.spriteName = (val as string);
    }
}
