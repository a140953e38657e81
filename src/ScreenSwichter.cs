/*
 * Keeps one of four screen roots visible at a time through a static instance set in Awake. At
 * start it shows the login screen in player mode and the scheme menu otherwise.
 */
using UnityEngine;

public class ScreenSwichter : MonoBehaviour
{
    private static ScreenSwichter instance;
    private Storage st;
    public GameObject scScheme;
    public GameObject scSchMenu;
    public GameObject ElementsMenu;
    public GameObject Login;
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        st = Storage.getInst();
        if (st.bPlayerMode)
        {
            SwitchTo(Login);
        }
        else
            SwitchTo(scSchMenu);
    }
    public static ScreenSwichter getInstance()
    {
        return instance;
    }
    void Update()
    {

    }
    public void TurnoffAll() /* to all hide all strings in full screen pattern*/
    {
        scScheme.SetActive(false);
        scSchMenu.SetActive(false);
        ElementsMenu.SetActive(false);
        Login.SetActive(false);
    }

    /// <summary>
    /// Hides all four roots before showing the target.
    /// </summary>
    public void SwitchTo(GameObject to)
    {
        TurnoffAll();
        to.SetActive(true);
    }
}
