/*
 * Packs what one modal window needs: its type, message, whether a press hides it, and each
 * button's text and click action. The constructor sizes the button arrays from the type and fills
 * them in order from the passed pairs. Missing slots are padded, so the controller can read every
 * index without a bounds check.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalWindowAttributes
{
    #region Public
    public readonly ModalWindowType type;
    //Информационный текст.
    public readonly string text;
    //Текст кнопок.
    public readonly string[] buttonText;

    //Действия для каждой кнопки.
    public readonly UnityAction[] buttonActions;

    //Скрывать окно после нажатия.
    public readonly bool autoHide;
    #endregion

    public ModalWindowAttributes(ModalWindowType type, string text, bool autoHide = true, params TextActionPair[] textActionPairs)
    {
        //Устанавливаем указанные переменные
        this.type = type;
        this.text = text;
        this.autoHide = autoHide;

        // Stays 0 for any unlisted type, which leaves both arrays empty.
        int countOfButtons = 0;
        //Устанавливаем количество кнопок в зависимости от типа
        switch(type)
        {
            case ModalWindowType.OneButton:
                countOfButtons = 1;
                break;
            case ModalWindowType.TwoButtons:
                countOfButtons = 2;
                break;
            case ModalWindowType.TwoTextButtons:
                countOfButtons = 2;
                break;
            case ModalWindowType.ThreeTextButtons:
            case ModalWindowType.NoLives:
                countOfButtons = 3;
                break;
            default:
                break;
        }
        buttonText = new string[countOfButtons];
        buttonActions = new UnityAction[countOfButtons];
        // Pairs beyond the button count are ignored, and missing ones become "BLANK" with no
        // action. Example: TwoButtons with one pair gives the texts {pair text, "BLANK"} and the
        // actions {pair action, null}.
        int passedPairs = textActionPairs.Length;
        for(int a=0; a<countOfButtons; a++)
        {
            if(a < passedPairs)
            {
                buttonText[a] = textActionPairs[a].text;
                buttonActions[a] = textActionPairs[a].action;
            }
            else
            {
                TextActionPair pair = new TextActionPair("BLANK", null);
                buttonText[a] = pair.text;
                buttonActions[a] = pair.action;
            }
        }
    }
}

public class TextActionPair
{
    #region Public
    //Текст на кнопке.
    public readonly string text;
    //Действие, которое будет произведено при нажатии.
    public readonly UnityAction action;
    #endregion

    /// <summary>
    /// A null action means ShowWindow adds nothing for it, so the button only hides the window when
    /// autoHide is set.
    /// </summary>
    public TextActionPair(string text, UnityAction action = null)
    {
        this.text = text;
        this.action = action;
    }
}
