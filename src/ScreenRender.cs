/*
 * Runs the scheme screen: it builds the Field in the canvas area left under the top button row,
 * lines the buttons up, and routes button callbacks to the Field or to Storage. OnEnable loads the
 * current record into the field according to player or master mode. OnGenerate starts
 * Scheme.Generate on a background thread with LGeneratedSchemes and a GeneratorStatistic. Update
 * polls that thread and prints the statistics, while OnNext, OnOrig and the set buttons step
 * through and store its results. Check results accumulate in guiMessage, which OnGUI shows as a
 * box that blocks field input until it is closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;
using System.Collections.Generic;
public class ScreenRender : MonoBehaviour
{
    public Image cell;
    private Canvas can;
    private Field field;
    private GameObject bCheck;
    private GameObject bGenerate;
    private GameObject tMessages;
    private GameObject bArtifact;
    private Text bCheckTxt;
    private Text bGenerateTxt;
    private GameObject iSchName;  /// input name of scheme
    private GameObject dLevel;    /// difficalt level slider
    /// <summary>
    /// Handed to the generator thread; a new list is made on each OnGenerate.
    /// </summary>
    List<Scheme> LGeneratedSchemes;
    /// <summary>
    /// Board captured when generation starts or before OnLoadCorrect; restored by OnOrig.
    /// </summary>
    Scheme BasicScheme;
    /// <summary>
    /// Index into LGeneratedSchemes; -1 means BasicScheme is the one shown.
    /// </summary>
    int NSchemeNow = -1;

    GeneratorStatistic stat;
    Thread GeneratorThread;

    /// <summary>
    /// Running x offset for PosButton, grown by each placed width.
    /// </summary>
    int iButtonLastPos = 0;
    private Storage stor;
    private GameObject pMessage;
    private Text MessageText;
    /// <summary>
    /// Places widgets left to right along the top of the rect. Each is centred half its width past
    /// the previous ones, and its y is negated so it hangs down from screen.y. With widths 100 and
    /// 80 at screen.x 0, the centres land at 50 and 140.
    /// </summary>
    private void PosButton(GameObject but, Rect screen)
    {
        var butTransform = (RectTransform)but.transform;
        var posX = screen.x + butTransform.rect.width / 2 + iButtonLastPos;
        var posY = -screen.y - butTransform.rect.height / 2;
        butTransform.anchoredPosition = new Vector3(posX, posY);
        iButtonLastPos += Mathf.RoundToInt(butTransform.rect.width);
    }
    /// <summary>
    /// Unlike PosButton, it keeps no running offset and moves y up by half the height.
    /// </summary>
    private void PosButtonDown(GameObject but, Rect screen)
    {
        var butTransform = (RectTransform)but.transform;
        var posX = screen.x + butTransform.rect.width / 2;
        var posY = screen.y + butTransform.rect.height / 2;
        butTransform.anchoredPosition = new Vector3(posX, posY);
    }

    void Start()
    {
        stor = Storage.getInst();
        can = GetComponent<Canvas>();

        bCheck = GameObject.Find("bCheck");
        bCheckTxt = bCheck.GetComponentInChildren<Text>();
        bGenerate = GameObject.Find("Gen");
        bGenerateTxt = bGenerate.GetComponentInChildren<Text>();       
        tMessages = GameObject.Find("tMessages");
        iSchName = GameObject.Find("iSchemeName");
        dLevel = GameObject.Find("dLevel");
        bArtifact = GameObject.Find("bArtifact");
        pMessage = GameObject.Find("pMessage");
        MessageText = pMessage.GetComponentInChildren<Text>();
        pMessage.SetActive(false);
        // get area from button to down. nead for setup field
        var bgen_tran = (RectTransform)bGenerate.transform;
        var crt = ((RectTransform)can.transform).rect;
        // The field gets the canvas rect minus twice the Gen button height, leaving room for the
        // button row.
        crt.height -= bgen_tran.rect.height * 2;
        field = new Field(cell, crt);
        // The template image is hidden after Field has set up its cells from it.
        cell.enabled = false;
        // The call order sets the left-to-right order, since each PosButton shifts the next.
        PosButton(bCheck, crt);
        PosButton(bGenerate, crt);
        PosButton(GameObject.Find("bPrev"), crt);
        PosButton(GameObject.Find("bOrig"), crt);
        PosButton(GameObject.Find("bNext"), crt);
        PosButton(GameObject.Find("bSetPlayer"), crt);
        PosButton(GameObject.Find("bSetCorrect"), crt);
        PosButton(GameObject.Find("bLoadCorrect"), crt);
        PosButton(iSchName, crt);
        PosButton(dLevel, crt);
        PosButton(GameObject.Find("bSave"), crt);
        PosButton(GameObject.Find("bElements"), crt);
        PosButton(GameObject.Find("bMenu"), crt);
        PosButton(GameObject.Find("dScreenShot"), crt);
        PosButton(bArtifact, crt);
        PosButtonDown(tMessages, crt);
        // Unity calls OnEnable before Start, when field is still null and OnEnable returns at
        // once, so it is repeated here.
        OnEnable(); /*to update elements and fields*/
    }

    void OnDisable()
    {
        // Sets the stop flag and waits, so the generator does not keep running while the screen is
        // off.
        if (GeneratorThread != null && GeneratorThread.IsAlive)
        {
            stat.run = false;
            GeneratorThread.Join();
        }
    }

    void OnEnable()
    {
        if (field == null) return;
        if (stor.bPlayerMode)
        {
            // Player mode hides every object tagged Master.
            var lmaters = GameObject.FindGameObjectsWithTag("Master");
            foreach (var master in lmaters)
            {
                master.SetActive(false);
            }
        }
        if (stor.now != null)
        {
            /*now scheme loaded*/
            if (stor.now.player != null)
            {
                /*if has saved scheme*/
                var scheme = stor.now.player;
                ElementsPool ep = ElementsPool.getInstance();

                if (stor.bPlayerMode)
                {
                    /*in player mode only gathered elements are active*/
                    var gath = new HashSet<int>();
                    // Gathered entries are 0-based pool indices, while setActive takes 1-based
                    // element ids.
                    foreach (var g in stor.hElementGathered)
                        gath.Add(g + 1);
                    ep.setActive(gath);
                }
                else
                {
                    ep.setActive(stor.now.active);
                    // Called on the stored player scheme itself, after the active set is applied.
                    scheme.ZerofyDisabled();
                }
                // Artifact records expect player to be an ArtifactScheme; the as cast yields null
                // otherwise.
                if (stor.now.type.IsArtifact())
                {
                    /*cast for check inherit from scheme*/
                    field.SetArtScheme(stor.now.player as ArtifactScheme);
                }
                else
                {
                    field.SetSchme(scheme);
                    if (stor.bPlayerMode)
                    {
                        // Player mode freezes the preset cells so only empty ones can be edited.
                        field.Lock();
                    }
                }
                field.bReplaceMode = false;
                /*put scheme name in inputField*/
                iSchName.GetComponent<InputField>().text = stor.now.name;
                /*select saved difficalt level*/
                dLevel.GetComponent<Dropdown>().value = stor.now.level - 1;
            }
            else
            {
                /*bad scheme text*/
                iSchName.GetComponent<InputField>().text = "";
                dLevel.GetComponent<Dropdown>().value = 0;
                field.ClearScheme();
                // A record without a player scheme starts clean, in replace mode only for artifact
                // records.
                field.bReplaceMode = stor.now.type.IsArtifact();
            }
            if (!stor.bPlayerMode)
            {
                bArtifact.SetActive(stor.now.type.IsArtifact());
                // OnbArtifact returns early unless the type is 'A'. For those records it flips
                // bReplaceMode, so a loaded scheme opens in replace mode and an empty record opens
                // in scheme mode.
                OnbArtifact();
            }
        }
    }
    /*generator thread function*/
    void TOnGenerate()
    {
        // Runs on GeneratorThread. BasicScheme, LGeneratedSchemes and stat are all set before the
        // thread starts, and stat.run tells it to stop.
        BasicScheme.Generate(LGeneratedSchemes, stat);
    }
    /*update statistic*/
    void Update()
    {
        if (stat != null)
        {
            // A thread that ended on its own is a finished search: the label says Done and the
            // view index goes back to the original board.
            if (GeneratorThread != null && !GeneratorThread.IsAlive)
            {
                bGenerateTxt.text = "Done";
                GeneratorThread = null;
                NSchemeNow = -1;
            }
            tMessages.GetComponent<Text>().text = stat.GetAsStr() + 
                $" Номер схемы {NSchemeNow}";
        }

        // OnScreenshot sets 1, the next frame turns it into 2, and the frame after that restores
        // the widgets. This gives CaptureScreenshot, which captures at frame end, a frame with
        // them moved away.
        if (bScreenshot == 2)
        {
            OnScreenshotEnd();
            bScreenshot = 0;
        }
        if (bScreenshot>0)
        {
            bScreenshot++;
        }
    }
    private string guiMessage = "";
    private string guiMessageOut = "";
    public void OnGUI()
    {
        // Draws nothing while guiMessage is empty. Otherwise it shows the text over the canvas (a
        // fixed 500 by 500 in the editor) and blocks field clicks until Close clears the message.
        if (guiMessage == "") return;
        field.bInputBlocked = true;
        var canvasRect = ((RectTransform)can.transform).rect;
        float ww = canvasRect.width;
        float wh = canvasRect.height;
        if (Application.isEditor)
        {
            ww = 500;
            wh = 500;
        }
        GUI.Box(new Rect(0, 0, ww, wh), "Проверка");
        if (GUI.Button(new Rect(ww / 2 - 40, wh - 40, 160, 40), "Закрыть"))
        {
            field.bInputBlocked = false;
            guiMessage = "";
        }
        GUI.TextArea(new Rect(20, 20, ww - 20, wh - 20), guiMessage);
    }
    /*button functions*/
    public void OnCheck()
    {
        /*
           start checking of used
           for normal mode schemaToSscheme checking.
           for play mode compare scheme bue real. (non artifact scheme)
        */
        var possi = field.GetScheme();
        /*check for correct combinations*/
        var ok = possi.Check(!stor.bPlayerMode);
        // Master mode only labels the button. The fuller player report below appends to
        // guiMessage, so earlier text stays until the box is closed.
        if (!stor.bPlayerMode)
        {
            if (ok)
            {
                bCheckTxt.text = "ok";
                return;
            }
            bCheckTxt.text = "invalid";
            return;
        }
        /*player mode of check*/
        if (stor.now.type.IsArtifact())
        {
            // Artifact records must have every replacement chosen before placement is judged.
            var noreplaced = field.checkArtifactReplaces();
            if (noreplaced > 0)
            {
                guiMessage += $"\n при замене поиске элементов артефакта осталось {noreplaced} незаменных элементов\n";
                return; /*not all replaced*/
            }
            guiMessage += "Все элементы заменены\n";
        }
        if (!ok)
        {
            guiMessage += "Элементы расставлены неправильно. Проверьте не повторяются ли элементы в строке, столбце или блоке\n";
            return;
        }
        guiMessage += "Элементы расставлены правильно.\n";
        var hs = possi.getActive();
        var usedHE = stor.now.active;

        // Compares the elements used with the record's active set in both directions: used {1,2,3}
        // against active {2,3,4} gives one extra and one missing.
        var dif_poss = new HashSet<int>(hs); /* used but not gathered*/
        var dif_corr = new HashSet<int>(usedHE); /* gathered but not used*/
        dif_poss.ExceptWith(usedHE);
        dif_corr.ExceptWith(hs);
        var npos = dif_poss.Count;
        var ncorr = dif_corr.Count;
        if (npos != 0 || ncorr != 0)
        {
            /*wrong elements used*/
            guiMessage += $"\n В схеме используется не те элементы. {npos} лишних {ncorr} недостает";
            return;
        }
        guiMessage += "Все элементы в схеме использутся правильные\n";
        // A positive result from Compare against the correct scheme is reported as that many
        // misplaced elements.
        var correct = possi.Compare(stor.now.correct);
        if (correct > 0)
        {
            guiMessage += $"Схема собрана неправильно. {correct} элементов не на своих местах\n";
            return;
        }
        guiMessage += "\nПОЗДРАВЛЯЕМ. Схема полностью правильно собрана. Перехоидте к натурному эксперементу";
    }
    public void OnGenerate()
    {
        /*schemes generation using rasin and puzzles simultaneous
         * puzzles is more important because it can be with bad design
         * So schema must be in puzzle not only resid
         * for generation we need arbitary schema filled at last
         */
        if (GeneratorThread != null && GeneratorThread.IsAlive)
        {
            // While a search runs, the button cancels it: stop, wait, then report Canceled.
            stat.run = false;
            GeneratorThread.Join();
            // Dropped, so that Update does not take the ended thread for a finished search.
            GeneratorThread = null;
            bGenerateTxt.text = "Canceled";
            return;
        }
        // Everything the thread reads is created before Start is called.
        stat = new GeneratorStatistic();
        GeneratorThread = new Thread(TOnGenerate);
        LGeneratedSchemes = new List<Scheme>();
        // The new list is stepped through from the original board again.
        NSchemeNow = -1;
        // Snapshot of the current board that the generator works from and OnOrig restores.
        BasicScheme = field.GetScheme();
        bGenerateTxt.text = "Running";
        GeneratorThread.Start();
    }
    public void OnOrig()
    {
        /*
           return first scheme and delete information about current scheme
        */
        if (BasicScheme == null) return;
        field.SetSchme(BasicScheme);
        NSchemeNow = -1;
    }
    public void OnNext(bool dir)
    {
        /*if sechem calculated by generator then use next scheme
         * wich sutisfy rules
         */
        if (LGeneratedSchemes == null || LGeneratedSchemes.Count == 0) return;
        // Wraps in both directions: with 3 schemes, next from 2 gives 0 and previous from -1 gives
        // 2.
        if (dir == true) NSchemeNow++;
        else NSchemeNow--;
        if (NSchemeNow >= LGeneratedSchemes.Count) NSchemeNow = 0;
        if (NSchemeNow < 0) NSchemeNow = LGeneratedSchemes.Count - 1;
        field.SetSchme(LGeneratedSchemes[NSchemeNow]);
    }

    public void OnSetPlayer()
    {
        /*
           set selected scheme as player scheme
        */
        var sc = Storage.getInst();
        if (sc.now == null) return;

        /*proof artefact saving support*/
        if (sc.now.type.IsArtifact())
        {
            // Artifact records store the board with its replacement map and need no generated
            // list.
            sc.now.player = field.GetArtScheme();
            return;
        }
        if (LGeneratedSchemes == null || LGeneratedSchemes.Count == 0) return;
        var s = (NSchemeNow == -1) ? BasicScheme : LGeneratedSchemes[NSchemeNow];
        sc.now.player = new Scheme(s);
    }

    public void OnSetCorrect()
    {  /*set scheme as correst one*/
        var sc = Storage.getInst();
        if (sc.now == null)
        {
            return;
        }
        // Only a generated scheme can be marked correct; the original board at index -1 is
        // refused.
        if (LGeneratedSchemes == null || LGeneratedSchemes.Count == 0 || NSchemeNow < 0) return;
        sc.now.correct = new Scheme(LGeneratedSchemes[NSchemeNow]);
    }

    public void OnEndName(InputField edit)
    {
        /*let user set name of scheme*/
        var sc = Storage.getInst();
        if (sc.now == null) return;
        sc.now.name = edit.text;
    }
    public void OnSetLevel(Dropdown ch)
    {
        /*set level of scheme - one of the base characteristics*/
        var sc = Storage.getInst();
        if (sc.now == null) return;
        // Dropdown index 0 is level 1, matching the level - 1 used in OnEnable.
        sc.now.level = ch.value + 1;
    }

    public void OnSave()
    {
        /*save sheme to file*/
        var sc = Storage.getInst();
        if (sc.now == null) return;
        // SaveNow may return without writing if the record fails its checks.
        sc.SaveNow();

    }
    /// <summary>
    /// Frame counter for restoring widgets after a screenshot; 0 means idle.
    /// </summary>
    int bScreenshot = 0;
    public void OnScreenshot()
    {
        /*screenshot must fill all screen without any
         * other buttons and messages and be in calse-specific deriectory
         */
        Button[] buttons = FindObjectsOfType<Button>();
        foreach (var b in buttons)
        {
            var rt = b.transform as RectTransform;
            // Moves each button 1000 units up, out of the shot; OnScreenshotEnd moves them back by
            // the same amount.
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + 1000);
        }
        var mess = tMessages.transform as RectTransform;
        mess.anchoredPosition = new Vector2(mess.anchoredPosition.x, mess.anchoredPosition.y + 1000);

        var schName = iSchName.GetComponent<InputField>().text;
        var suffix = "_player";
        // A board with no empty cells is saved as the correct picture, otherwise as the player
        // one, named after the text in the scheme name field.
        if (!field.hasZeros()) suffix = "_correct";
        ScreenCapture.CaptureScreenshot($"screenshots/{schName}{suffix}.png");
        bScreenshot = 1;
    }
    public void OnScreenshotEnd()
    {
        Button[] buttons = FindObjectsOfType<Button>();
        foreach (var b in buttons)
        {
            var rt = b.transform as RectTransform;
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y - 1000);
        }
        var mess = tMessages.transform as RectTransform;
        mess.anchoredPosition = new Vector2(mess.anchoredPosition.x, mess.anchoredPosition.y - 1000);

    }

    public void OnLoadCorrect()
    {
        /*mainly for corerction testting.*/
        var sc = Storage.getInst();
        if (sc.now == null || sc.now.correct == null) return;
        // The current board becomes BasicScheme, so OnOrig can return to it after the correct
        // scheme is viewed.
        BasicScheme = field.GetScheme();
        field.SetSchme(sc.now.correct);

    }

    public void OnbArtifact()
    {
        Storage st = Storage.getInst();
        /*if artifact mode is active then allows switch between two modes*/
        if (st.now.type.type != 'A') return;
        // Toggles between showing artifact replacements and the base scheme, relabels the button
        // and redraws the cells.
        field.bReplaceMode = !field.bReplaceMode;
        var txt = bArtifact.GetComponentInChildren<Text>();
        if (field.bReplaceMode)
            txt.text = "Артефакт";
        else
            txt.text = "Схема";
        field.UpdateReplaces();
    }
}
