using UnityEngine;

/*element of the puzzle: its id and its picture*/
public class Element
{
    public int id;
    public Sprite sprite;
    public Element(int id, Sprite sprite)
    {
        this.id = id;
        this.sprite = sprite;
    }
}
