using System.Collections.Generic;
using UnityEngine;

/*all elements of the puzzle, the artifact symbols and the '?', with the set of active elements*/
public class ElementsPool : MonoBehaviour
{
    private static ElementsPool instance;
    public Sprite[] sprites;      /*elements: index i is id i + 1*/
    public Sprite[] artSprites;   /*artifact symbols*/
    public Sprite unknownSprite;  /*'?' for elements not gathered yet*/
    private List<Element> elements = new List<Element>();
    private List<Element> artels = new List<Element>();
    private Element unknown;
    private HashSet<int> active;  /*1-based ids, null for all*/
    void Awake()
    {
        instance = this;
        for (int i = 0; i < sprites.Length; i++)
            elements.Add(new Element(i + 1, sprites[i]));
        // Artifact symbols take the ids after the elements', and '?' takes -1, so that a scheme
        // never mistakes them for an element or for an empty cell.
        for (int i = 0; i < artSprites.Length; i++)
            artels.Add(new Element(sprites.Length + 1 + i, artSprites[i]));
        unknown = new Element(-1, unknownSprite);
    }
    public static ElementsPool getInstance()
    {
        return instance;
    }
    public Element get(int i)
    {
        return elements[i];
    }
    public Element getArtel(int i)
    {
        return artels[i];
    }
    public int getArtelCount()
    {
        return artels.Count;
    }
    public Element GetUnknown()
    {
        return unknown;
    }
    public void setActive(HashSet<int> ids)
    {
        active = ids;
    }
    /*smallest active id above id, 0 past the last*/
    public int getNextActive(int id)
    {
        for (int i = System.Math.Max(id, 0); i < elements.Count; i++)
            if (active == null || active.Contains(i + 1))
                return i + 1;
        return 0;
    }
}
