using UnityEngine;

public class DisableSelf : MonoBehaviour
{
    //Отключает текущий объект из тех, которые использует пулер.
    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
