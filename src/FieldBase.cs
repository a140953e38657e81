/*base of the puzzle field: cells report their clicks to it*/
public abstract class FieldBase
{
    public abstract void Clicked(Cell c);
}
