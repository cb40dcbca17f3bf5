/*
 * Collects grid cells as Vector2Int lists: a rough disc of cells holding one color number, the
 * square ring at a given distance from a centre, and one diagonal line. Cells are clipped to the
 * grid, x against rows and y against cols, so off-grid cells are skipped rather than wrapped.
 * Transitions steps the distance argument to order its animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shape
{
	public static List<Vector2Int> Circle(int x, int y, int colorNo, int rows, int cols)
	{
		// Half-widths per row offset: offset c[i] spans x-r[i] to x+r[i], so the patch is 11 cells
		// across on the centre row and 3 cells at offset 5.
		int[] r = new int[6] {5,5,4,4,3,1};
		int[] c = new int[6] {0,1,2,3,4,5};

		List<Vector2Int> indexes = new List<Vector2Int>();

		for(int i = 0; i < r.Length; i++)
		{		
			for(int col = -r[i]; col <= r[i]; col++)
			{
				int row = c[i];

				// Bounds are tested before boxNo is indexed, so short-circuiting keeps the access
				// in range; the mirrored test below skips row 0 so the centre row is added once.
				if(x+col >= 0 && x+col < rows && y+row >= 0 && y+row < cols && Picture.o.boxNo[x+col,y+row] == colorNo)					
					indexes.Add(new Vector2Int(x+col,y+row));
				
				if(row != 0 && x+col >= 0 && x+col < rows && y-row >= 0 && y-row < cols && Picture.o.boxNo[x+col,y-row] == colorNo)					
					indexes.Add(new Vector2Int(x+col,y-row));
			}		
		}

		return indexes;
	}


	/// <summary>
	/// Traces the border of the square spanning x-distance to x+distance-1 and the same in y, as
	/// top row, right column, bottom row, left column; distance 2 yields 13 entries, with corner
	/// (x+1,y+1) listed twice, and successive distances nest to fill the square.
	/// </summary>
	public static List<Vector2Int> Square(int x, int y, int rows, int cols, int distance)
	{
		List<Vector2Int> indexes = new List<Vector2Int>();

		int xx,yy;	

		yy = y + distance - 1;

		for(int col = -distance + 1; col < distance; col++)
		{
			xx =  x + col;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		xx = x + distance - 1;

		for(int row = distance - 1; row >= -distance + 1; row--)
		{
			yy =  y + row;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		yy = y - distance;

		for(int col = distance - 1; col >= -distance + 1; col--)
		{
			xx =  x + col;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		xx = x - distance;

		for(int row = -distance; row < distance; row++)
		{
			yy =  y + row;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		return indexes;
	}

	/// <summary>
	/// Same border as Square, but the top run starts one cell further left and the left run stops
	/// one lower, so each cell appears once; distance 1 gives (x-1,y), (x,y), (x,y-1), (x-1,y-1).
	/// </summary>
	public static List<Vector2Int> SquareReverse(int x, int y, int rows, int cols, int distance)
	{
		List<Vector2Int> indexes = new List<Vector2Int>();

		int xx,yy;	

		yy = y + distance - 1;

		for(int col = -distance; col < distance - 1; col++)
		{
			xx =  x + col;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		xx = x + distance - 1;

		for(int row = distance - 1; row >= -distance + 1; row--)
		{
			yy =  y + row;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		yy = y - distance;

		for(int col = distance - 1; col >= -distance + 1; col--)
		{
			xx =  x + col;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		xx = x - distance;

		for(int row = -distance; row < distance - 1; row++)
		{
			yy =  y + row;

			if(xx >= 0 && xx < rows && yy >= 0 && yy < cols)							
				indexes.Add(new Vector2Int(xx,yy));				
		}		

		return indexes;
	}




	/// <summary>
	/// Returns one diagonal in which x and y fall together, starting from the last column when
	/// distance is below rows, or from the last row when above, and stopping at the grid edge. On a
	/// 5x5 grid, distance 2 gives (2,4),(1,3),(0,2), distance 7 gives (4,2),(3,1),(2,0), and
	/// distance 5 gives nothing.
	/// </summary>
	public static List<Vector2Int> DiagonalLine(int rows, int cols, int distance)
	{
		List<Vector2Int> indexes = new List<Vector2Int>();

		if(distance < rows)
		{

			int y = cols - 1;
			for(int x = distance; x >= 0; x--)
			{
				if(x >=0 && x < rows && y >= 0 && y < cols)
					indexes.Add(new Vector2Int(x,y--));		
			}
		}
		else if(distance > rows)
		{
			distance -= rows;
			int x = rows - 1;
			for(int y = cols - 1 - distance; y >= 0; y--)
			{
				if(x >=0 && x < rows && y >= 0 && y < cols)
					indexes.Add(new Vector2Int(x--,y));		
			}
		}

		return indexes;
	}
		
}
