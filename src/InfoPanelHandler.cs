/*
 * Shows an information panel whose image sprite depends on the language, and hides the panel on
 * the Close button or the Escape key. Click handlers are attached in OnEnable and removed in
 * OnDisable, so clicks are handled only while the panel is active. Removing a newly built delegate
 * works because delegates compare equal by target and method.
 */
using UnityEngine;

public class InfoPanelHandler : MonoBehaviour
{
    public UIButton CloseButton;
    public UIButton GirisimButton;
    public UIButton SyritiaButton;
    public UISprite GrisimFabrikasi;
    public UIButton MyButton;
    public UIButton AlnerioButton;

    private void OnEnable()
    {
        // Turkish gets the TR sprite and every other language gets EN. This runs on each enable,
        // so a language change takes effect the next time the panel opens.
        GrisimFabrikasi.spriteName = (FacebookManager.LanguageToUse == SystemLanguage.Turkish) ? "Info_GF_TR" : "Info_GF_EN";
        UIEventListener.Get(this.CloseButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.SyritiaButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.GirisimButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.MyButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.AlnerioButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.ButtonClicked);
    }

    private void OnDisable()
    {
        UIEventListener.Get(this.CloseButton.gameObject).onClick -= new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.SyritiaButton.gameObject).onClick -= new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.GirisimButton.gameObject).onClick -= new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.MyButton.gameObject).onClick -= new UIEventListener.VoidDelegate(this.ButtonClicked);
        UIEventListener.Get(this.AlnerioButton.gameObject).onClick -= new UIEventListener.VoidDelegate(this.ButtonClicked);
    }

    private void Update()
    {
        // Hiding the object triggers OnDisable, which detaches the click handlers.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            base.gameObject.SetActive(false);
        }
    }

    private void ButtonClicked(GameObject go)
    {
        // Only the Close button does anything here; clicks on the other buttons reach this method
        // and are ignored.
        if (go == this.CloseButton.gameObject)
        {
            base.gameObject.SetActive(false);
        }
    }
}
