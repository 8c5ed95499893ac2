// Stand-in for the EZ GUI library's widgets (SpriteText, PackedSprite, ManualSprite, UIButton, UIStateToggleBtn,
// UISlider, UIPanel, UIPanelManager, UIScrollList, UIListItemContainer, IUIObject): EZ GUI cannot be had here.
// Nothing is drawn: each widget holds its text, value, toggle state, colour and visibility, and a panel
// transition or BringIn/Dismiss shows or hides the panel it names.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface IUIObject { }

// What every widget here shares: a colour and a hidden flag.
public class SpriteRoot : MonoBehaviour
{
    public Color color = Color.white;
    public bool IsHidden;
    public void SetColor(Color c) { color = c; }
    public void Hide(bool hide) { IsHidden = hide; }
}

public class SpriteText : SpriteRoot
{
    public string Text = "";
}

public class PackedSprite : SpriteRoot
{
    public float width, height;
    public void SetSize(float w, float h) { width = w; height = h; }
    public void DoAnim(string name) { }
    public void PlayAnim(string name) { }
    public void PlayAnim(int index) { }
}

public class ManualSprite : SpriteRoot { }

public class UIButton : SpriteRoot, IUIObject
{
    public string Text = "";
    public object Data;
    public bool IsDragging;
    // What a press does: it brings in its panel and hides its objects, if it has them, then sends its method to the
    // receiver, with the button as the argument of a method that takes one.
    public GameObject receiver;
    public string method = "";
    public string bringsIn = "";
    public GameObject[] hides = new GameObject[0];

    public virtual void Press()
    {
        foreach (GameObject g in hides) g.SetActive(false);
        if (bringsIn != "") ((UIPanelManager)Object.FindObjectOfType(typeof(UIPanelManager))).BringIn(bringsIn);
        Send();
    }

    public void Send() { receiver.SendMessage(method, this, SendMessageOptions.RequireReceiver); }
}

public class UIStateToggleBtn : UIButton
{
    public int stateCount = 2;
    public int StateNum;
    public void SetToggleState(int s) { StateNum = s; }
    public void ToggleState() { StateNum = (StateNum + 1) % stateCount; }
    public override void Press()
    {
        ToggleState();
        base.Press();
    }
}

public class UISlider : SpriteRoot, IUIObject
{
    float value;
    bool changed;
    public bool controlIsEnabled = true;
    public GameObject receiver;
    public string method = "";

    // A new value, the player's or the code's, reaches the slider's method at the slider's next update.
    public float Value { get { return value; } set { this.value = value; changed = true; } }

    void Update()
    {
        if (!changed || method == "") return;
        changed = false;
        receiver.SendMessage(method, null, SendMessageOptions.RequireReceiver);
    }
}

public class UIPanel : MonoBehaviour
{
    // "Bring In …" shows the panel, "Dismiss …" hides it.
    public void StartTransition(string transition)
    {
        gameObject.SetActive(transition.StartsWith("Bring In"));
    }
}

public class UIPanelManager : MonoBehaviour
{
    public UIPanel CurrentPanel;
    UIPanel Named(string name)
    {
        return EngineLoop.Scene.Select(g => g.GetComponent<UIPanel>()).FirstOrDefault(p => p != null && p.name == name);
    }
    public void BringIn(string panelName) { BringInImmediate(panelName); }
    public void BringInImmediate(string panelName)
    {
        DismissImmediate();
        CurrentPanel = Named(panelName);
        if (CurrentPanel != null) CurrentPanel.gameObject.SetActive(true);
    }
    public void DismissImmediate()
    {
        if (CurrentPanel != null) CurrentPanel.gameObject.SetActive(false);
        CurrentPanel = null;
    }
}

public class UIListItemContainer : MonoBehaviour { }

public class UIScrollList : MonoBehaviour
{
    public List<GameObject> items = new List<GameObject>();
    public void AddItem(GameObject item)
    {
        items.Add(item);
        item.transform.parent = transform;
        item.SetActive(true);
    }
    public void ClearList(bool destroy)
    {
        foreach (GameObject g in items) if (destroy) Object.Destroy(g); else g.SetActive(false);
        items.Clear();
    }
}
