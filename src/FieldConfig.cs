using System;
using System.Collections.Generic;

/*board geometry: cell indices of every line (column), row and block*/
public class FieldConfig
{
    public int Width;
    public int Heihgt;
    public int numCells;
    public List<int>[] lines; /*cells of column x*/
    public List<int>[] rows;  /*cells of row y*/
    private int blockW;
    private int blockH;
    public FieldConfig(int width, int height, int blocks)
    {
        Width = width;
        Heihgt = height;
        numCells = width * height;
        // The blocks stand in a square: 9 blocks are 3 x 3 blocks of 3 x 3 cells on a 9 x 9 board.
        int side = (int)Math.Round(Math.Sqrt(blocks));
        blockW = width / side;
        blockH = height / side;
        lines = new List<int>[width];
        rows = new List<int>[height];
        for (int x = 0; x < width; x++) lines[x] = new List<int>();
        for (int y = 0; y < height; y++) rows[y] = new List<int>();
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
            {
                lines[x].Add(getXYpos(x, y));
                rows[y].Add(getXYpos(x, y));
            }
    }
    public int getXYpos(int x, int y)
    {
        return y * Width + x;
    }
    public int getXYpos(Cell c)
    {
        return getXYpos(c.px, c.py);
    }
    public List<int> GetBlockByCell(int index)
    {
        int x0 = index % Width / blockW * blockW;
        int y0 = index / Width / blockH * blockH;
        var res = new List<int>();
        for (int y = y0; y < y0 + blockH; y++)
            for (int x = x0; x < x0 + blockW; x++)
                res.Add(getXYpos(x, y));
        return res;
    }
}
