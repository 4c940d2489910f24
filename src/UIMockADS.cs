/*
 * Popup that displays a given ad message: MockADS puts the text into the MockMsg label and shows
 * the window, and Cancel hides it again.
 */
using UnityEngine;

public class UIMockADS : UIWindow
{
    public UIMockADS()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();

        this.AddChildComponentMouseClick("CancelBtn",delegate(){
            this.HideWindow(true);
        });
    }

    public void MockADS(string ads)
    {
        this.GetChildComponent<UILabel>("MockMsg").text = ads;
        this.ShowWindow();
    }
}
