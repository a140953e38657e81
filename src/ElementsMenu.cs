using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*elements menu: a toggle per pool element. Player mode marks the gathered elements (0-based
  indices), master mode the elements of the scheme (1-based ids)*/
public class ElementsMenu : MonoBehaviour
{
    public Toggle[] toggles;
    private Storage st;
    void Awake()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            int k = i;
            toggles[i].onValueChanged.AddListener(on => OnToggle(k, on));
        }
    }
    private int Key(int i)
    {
        return st.bPlayerMode ? i : i + 1;
    }
    private HashSet<int> Edited()
    {
        return st.bPlayerMode ? st.hElementGathered : st.now.active;
    }
    void OnEnable()
    {
        st = Storage.getInst();
        var set = Edited();
        for (int i = 0; i < toggles.Length; i++)
            toggles[i].SetIsOnWithoutNotify(set != null && set.Contains(Key(i)));
    }
    private void OnToggle(int i, bool on)
    {
        // A record with no set of its own starts from an empty one.
        if (!st.bPlayerMode && st.now.active == null) st.now.active = new HashSet<int>();
        var set = Edited();
        if (on) set.Add(Key(i));
        else set.Remove(Key(i));
    }
}
