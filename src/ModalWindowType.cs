/// <summary>
/// Layouts a modal window can take, by button count, plus a NoLives variant.
/// </summary>
public enum ModalWindowType
{
    OneButton,
    TwoButtons,
    TwoTextButtons,
    ThreeTextButtons,
    NoLives
}
