using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Prompt : MonoBehaviour
{
    #region Inspector
    //Ссылка на подчерк, который отображается, если ячейка еще не активирован.
    public GameObject notActivated;
    //Ссылка на подчерк, который отображается, если ячейка уже активирован.
    public GameObject activated;
    //Ссылка на эффект нажатия, который должен исчезнуть через определенное время.
    public SpriteRenderer click;
    #endregion

    public void SetOutline(bool cellActivated)
    {
        notActivated.SetActive(!cellActivated);
        activated.SetActive(cellActivated);

        click.color = Color.Lerp(GameManager.Instance.colorNotActivated, GameManager.Instance.colorActivated, 0.5f);
        // sharedMaterial changes the material for every renderer that uses it, not just this
        // prompt.
        click.sharedMaterial.color = Color.white;
    }

    //Запускает корутину, с постепенным исчезновением эффекта нажатия.
    public void FadeOut()
    {
        StartCoroutine(Fading());
    }

    //Постепенное исчезновение эффекта нажатия.
    IEnumerator Fading()
    {
        float accumulator = 0.0f;

        while (accumulator < 1.0f)
        {
            // At a rate of 1.5 the fade lasts about 0.67 s.
            accumulator += Time.deltaTime * 1.5f;
            Color newColor = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), accumulator);
            click.sharedMaterial.color = newColor;
            yield return null;
        }
    }
}
