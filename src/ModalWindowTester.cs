/*
 * Sample calls that build ModalWindowAttributes for each window type and pass them to
 * ModalWindowController, where most buttons open a web page.
 */
using UnityEngine;
using UnityEngine.Events;

//Используется для тестирования методов показа модальных окон.
//А сейчас это просто пример реализации.
public class ModalWindowTester : MonoBehaviour 
{
	public void ShowOneButton()
	{
        // The first window is still showing, so this one is queued and appears after the first
        // closes.
        ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.OneButton, "First window."));
        ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.OneButton, "Second window."));
    }

    public void ShowTwoButtons()
	{
		// One pair is given for two buttons, so the cancel slot gets "BLANK" and no action and
		// only hides the window.
		ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.TwoButtons, "Two buttons is cool! Two buttons is cool! Two buttons is cool! Two buttons is cool!", true,
            new TextActionPair("dummy", delegate() 
            {                
                Application.OpenURL("https://yandex.ru");
            }
            )));
	}

	public void ShowTwoTextButtons()
	{
        // Uses the application identifier as the message text.
        ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.TwoTextButtons, Application.identifier, true, 
            new TextActionPair("А меня Петя", delegate () 
            {
                Application.OpenURL("https://google.ru");
            }
            ),
            new TextActionPair("Очень приятно :)", delegate () 
            {
                Application.OpenURL("https://rambler.ru");
            }
            )
            ));
    }

	public void ShowThreeTextButtons()
	{
        // The third pair has no action, so that button only hides the window through autoHide.
        ModalWindowController.Instance.ShowWindow(new ModalWindowAttributes(ModalWindowType.ThreeTextButtons, "Quel réseau social utilisez-vous?", true,
            new TextActionPair("Facebook", delegate () 
            {
                Application.OpenURL("https://facebook.com");
            }
            ),
            new TextActionPair("Twitter", delegate () 
            {
                Application.OpenURL("https://twitter.com");
            }
            ),
            new TextActionPair("Non", null)
            ));
    }
}
