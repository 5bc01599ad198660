using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UIPropertySilder : MonoBehaviour {
    public UIPropertyType valueProperty;
    public UIPropertyType divisorProperty;

    private float _val;
    private float _divisorVal;

    private UISlider _slider;

    // Use this for initialization
    void Start() {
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
        object valObj = MenuController.GetInstance().GetProperty(valueProperty);
        object divisorObj = MenuController.GetInstance().GetProperty(divisorProperty);

        // Both values must already be floats to be shown now; the slider is fetched first, so later
        // property changes update it either way.
        _slider = GetComponent<UISlider>();
        if (!(valObj is float && divisorObj is float)) return;

        _val = (float)valObj;
        _divisorVal = (float)divisorObj;

        // The slider shows value over divisor, e.g. 30 of 120 gives 0.25; a zero divisor gives
        // infinity or NaN rather than an exception.
        _slider.value = _val / _divisorVal;
    }

    void onPropertyChanged(UIPropertyType type, object val) {
        if (type != valueProperty && type != divisorProperty) return;

        // The unboxing cast throws if a listener sends anything other than a float for these
        // properties.
        if (type == valueProperty) _val = (float)val;
        if (type == divisorProperty) _divisorVal = (float)val;

        _slider.value = _val / _divisorVal;
    }
}
