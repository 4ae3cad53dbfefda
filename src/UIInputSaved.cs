/// <summary>
/// Unity adds a UIInput wherever UIInputOnGUI is attached; neither class adds members.
/// </summary>
[UnityEngine.RequireComponent(typeof(UIInput))]
public class UIInputOnGUI : UnityEngine.MonoBehaviour {
}
public class UIInputSaved : UIInput {
}
