using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*scheme menu: opens a saved scheme, or in master mode starts a new one*/
public class SchemesMenu : MonoBehaviour
{
    public Dropdown dSchemes;
    public InputField iNewName;
    public GameObject masterPart; /*controls for new schemes*/
    void OnEnable()
    {
        var st = Storage.getInst();
        masterPart.SetActive(!st.bPlayerMode);
        dSchemes.ClearOptions();
        dSchemes.AddOptions(new List<string>(st.records.Keys));
    }
    public void OnOpen()
    {
        if (dSchemes.options.Count == 0) return;
        Show(Storage.getInst().records[dSchemes.options[dSchemes.value].text]);
    }
    public void OnNew(bool artifact)
    {
        var rec = new SchemesRecord();
        if (iNewName.text != "") rec.name = iNewName.text;
        rec.type = new SchemeType(artifact ? 'A' : 'C');
        Show(rec);
    }
    private void Show(SchemesRecord rec)
    {
        Storage.getInst().now = rec;
        var sw = ScreenSwichter.getInstance();
        sw.SwitchTo(sw.scScheme);
    }
}
