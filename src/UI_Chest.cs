/*
 * Rebuilds the chest list each time LevelManager's chest raises OnItemListChanged. Old entries are
 * destroyed, then each item gets an activated clone of the inactive template. Its button selects
 * the item and recolours the entry.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UI_Chest : MonoBehaviour
    {
        public UIItem itemTemplate;
        public Transform container;
        public Sprite checkmarkSprite;
        public string checkSound;

        // --------------------------------------------------------- MonoBehaviour
        private void Start()
        {
            // LevelManager.Init replaces the chest during Awake, so the list subscribes here.
            Singleton<LevelManager>.Instance.lfChest.OnItemListChanged += LfChestOnItemListChanged;
        }

        // --------------------------------------------------------- PRIVATE METHODS
        private void LfChestOnItemListChanged(object sender, EventArgs e)
        {
            // The template shares the container, so it is skipped; Destroy takes effect only at
            // the end of the frame, so old and new entries coexist until then.
            foreach (Transform child in container)
            {
                if (child != itemTemplate.transform)
                {
                    Destroy(child.gameObject);
                }
            }

            foreach (LfObjects item in Singleton<LevelManager>.Instance.lfChest.GetItemList())
            {
                UIItem entry = Instantiate(itemTemplate, container);
                entry.gameObject.SetActive(true);
                entry.GetComponent<Image>().sprite = item.sprite;
                // The item keeps its entry, which Press uses to click it and Show uses to read its
                // checkmark.
                item.uiItem = entry;
                entry.SetSprite(checkmarkSprite, checkSound);
                entry.GetComponent<Button>().onClick.AddListener(() =>
                {
                    item.OnSelect();
                    entry.GetComponent<UIChangeButtonColor>().ChangeColor();
                });
            }
        }
    }
}
