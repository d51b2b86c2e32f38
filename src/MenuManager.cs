/*
 * Switches screens. OpenMenu opens the target and closes every other menu flagged open, using the
 * open flag rather than the GameObject's active state.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance;

    public Menu[] menus;

    public bool autoFindMenus;

    void Awake()
    {
        Instance = this;
    }

    void OnValidate()
    {
        if (autoFindMenus)
        {
            // Works as a one-shot editor toggle: ticking it refills menus with every active Menu
            // in the scene, then unticks itself.
            autoFindMenus = false;
            menus = FindObjectsOfType<Menu>();
        }
    }

    public void OpenMenu(string menuName)
    {
        for (int i = 0; i < menus.Length; i++)
        {
            // Every menu that shares the name opens.
            if (menus[i].menuName == menuName)
            {
                menus[i].Open();
            }
            else if (menus[i].open)
            {
                CloseMenu(menus[i]);
            }
        }
    }

    public void OpenMenu(Menu menu)
    {
        for (int i = 0; i < menus.Length; i++)
        {
            if (menus[i].open)
            {
                CloseMenu(menus[i]);
            }
        }
        menu.Open();
    }

    public void CloseMenu(Menu menu)
    {
        menu.Close();
    }
}
