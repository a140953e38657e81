using UnityEngine;
using UnityEngine.UI;

/*one crossing of the board, shown by its own copy of the cell image*/
public class Cell
{
    public int px; /*column*/
    public int py; /*row*/
    private Image img;
    private Element el;
    public static Cell Setup(Image orig, FieldBase field, Vector2Int pos, Vector3 cellSize, Vector2 halfScreen)
    {
        var c = new Cell();
        c.px = pos.x;
        c.py = pos.y;
        c.img = Object.Instantiate(orig, orig.transform.parent);
        c.img.name = $"cell{pos.x}_{pos.y}";
        var rt = (RectTransform)c.img.transform;
        rt.sizeDelta = new Vector2(cellSize.x, cellSize.y);
        // Column 0 is at the left and row 0 at the top of the board area, centred on the parent.
        rt.anchoredPosition = new Vector2(cellSize.x * (pos.x + 0.5f) - halfScreen.x, halfScreen.y - cellSize.y * (pos.y + 0.5f));
        c.img.gameObject.AddComponent<Button>().onClick.AddListener(() => field.Clicked(c));
        c.Set(null);
        return c;
    }
    public void Set(Element e) /*null empties the cell*/
    {
        el = e;
        img.sprite = e == null ? null : e.sprite;
    }
    public int getElementId()
    {
        return el == null ? 0 : el.id;
    }
}
