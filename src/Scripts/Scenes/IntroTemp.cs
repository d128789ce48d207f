/*
 * Keeps the intro canvas across scene loads, localises its texts on Start and exposes a fill bar
 * setter and an outro trigger. StartLevel hands control to introScene, and DeleteSelf destroys the
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroTemp : MonoBehaviour 
{
    public IntroSceneScript introScene;
    public GameObject introCanvas;
    public Image fillBar;
    public Text[] allTexts;


    void Awake()
    {
        DontDestroyOnLoad(introCanvas);
    }

    void Start()
    {
        LanguageManager.ChangeTexts(allTexts);
    }

    void StartLevel()
    {
        introScene.AllowMapStart();
    }

    public void UpdateFillBar(float percent)
    {
        fillBar.fillAmount = percent;
    }

    public void IntroOut()
    {
        GetComponent<Animator>().SetTrigger("IntroOut");
    }

    void DeleteSelf()
    {
        Destroy(introCanvas);
    }
}
