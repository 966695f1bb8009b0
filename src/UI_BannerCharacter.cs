/*
 * The static calls reach the last-awoken banner through _instance; closing hides the panel and
 * then has LevelManager destroy its renderer NPC.
 */
using UnityEngine;

public class UI_BannerCharacter : MonoBehaviour
{
    private static UI_BannerCharacter _instance;
    public GameObject panel;

    private void Awake()
    {
        _instance = this;
    }

    public static void SOpenBanner()
    {
        _instance.panel.SetActive(true);
    }

    public static void SCloseBanner()
    {
        _instance.panel.SetActive(false);
        Singleton<LevelManager>.Instance.DestroyRendererNpc();
    }
}
