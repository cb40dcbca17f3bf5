/*
 * Coroutines that animate the picture's N x N grid of portions, N being Picture.PORTION_DIVS,
 * pausing between cells so the change spreads over frames. DiagonalLines and BoxSquares reset each
 * portion through Picture.o and activate its child under content, BoxSquaresReverse deactivates
 * children from the outer ring inward, and BoxRandom hands every cell in random order to a
 * caller's action. Each ends by invoking its completion action with true.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public static class Transitions
{
	/// <summary>
	/// Work list for BoxRandom, filled with every cell at the start of a run and emptied by its
	/// end.
	/// </summary>
	static List<Vector2Int> portionList = new List<Vector2Int>();
	public static IEnumerator DiagonalLines(Sprite[,] portions, Transform content,Action<bool> action)
	{
		// Unity objects test false when null or destroyed, so the effect runs only if the last
		// portion sprite exists; otherwise the action fires at once.
		if(portions[Picture.PORTION_DIVS-1,Picture.PORTION_DIVS-1])
		{
			List<Vector2Int> indexes = new List<Vector2Int>();
			float speed = Picture.PORTION_DIVS < 10 ? 1 : 2;

			// Distances 0 to 2N cover every diagonal of the grid; distances N and 2N return empty
			// lists and add no cells.
			for(int row = 0; row <= (Picture.PORTION_DIVS)*2; row++)
			{
				indexes = Shape.DiagonalLine(Picture.PORTION_DIVS, Picture.PORTION_DIVS, row);

				for(int col = 0; col < indexes.Count; col++)
				{						
					Picture.o.ResetPortion(indexes[col].x,indexes[col].y,true);
					// Children are ordered so that portion (a,b) sits at index b*N+a; with N of
					// 10, portion (3,7) is child 73.
					content.GetChild(indexes[col].y*Picture.PORTION_DIVS + indexes[col].x).gameObject.SetActive(true);
					// With speed 1 every cell waits a frame; with speed 2 only even positions do.
					if(col % speed == 0.0f)
						yield return new WaitForEndOfFrame();
				}
			}
		}

		action(true);
	}

	public static IEnumerator BoxSquares(Sprite[,] portions, Transform content,Action<bool> action)
	{
		if(portions[Picture.PORTION_DIVS-1,Picture.PORTION_DIVS-1])
		{
			List<Vector2Int> indexes = new List<Vector2Int>();

	        int startX = 0;
	        int startY = 0;
	        int endX = Picture.PORTION_DIVS;
	        int endY = Picture.PORTION_DIVS;
	        int centerX = (endX + startX) / 2;
	        int centerY = (endY + startY) / 2;		
	        int m = centerY - startY;
			float speed = 0.1f / m;

	        // Rings grow from centre N/2; the extra ring m+1 reaches the last row and column when
	        // N is odd, since with N 9 ring 4 only spans 0 to 7.
	        for (int i = 1; i <= m+1; i++)
	        {
	            indexes = Shape.Square(centerX, centerY, Picture.PORTION_DIVS, Picture.PORTION_DIVS, i);
	            for (int j = 0; j < indexes.Count; j++)
	            {	
	            	Picture.o.ResetPortion(indexes[j].y,indexes[j].x,true);
	                // Shape's cell is used swapped here, x as b, so the reset and the child index
	                // still name the same portion.
	                content.GetChild(indexes[j].x*Picture.PORTION_DIVS + indexes[j].y).gameObject.SetActive(true);

	                if (j % 2 == 0)
	                    yield return new WaitForSeconds(speed);
	            }
	        }
		}

		action(true);
	}

	public static IEnumerator BoxSquaresReverse(Sprite[,] portions, Transform content,Action<bool> action)
	{
		if(portions[Picture.PORTION_DIVS-1,Picture.PORTION_DIVS-1])
		{
			List<Vector2Int> indexes = new List<Vector2Int>();

	        int startX = 0;
	        int startY = 0;
	        int endX = Picture.PORTION_DIVS - 1;
	        int endY = Picture.PORTION_DIVS - 1;

	        for (; startX < Picture.PORTION_DIVS; startX++)
	        {
	            // Skips leading columns whose sprite centre lies left of -SCREEN_EXTENT.x; the
	            // next three loops find the other edges the same way.
	            if (portions[startX, 0].bounds.center.x > -Picture.SCREEN_EXTENT.x)
	            {
	                break;
	            }
	        }

	        for (; startY < Picture.PORTION_DIVS; startY++)
	        {
	            if (portions[0, startY].bounds.center.y > -Picture.SCREEN_EXTENT.y)
	            {
	                break;
	            }
	        }

	        for (; endX >= 0; endX--)
	        {
	            if (portions[endX, 0].bounds.center.x < Picture.SCREEN_EXTENT.x)
	            {
	                break;
	            }
	        }


	        for (; endY >= 0; endY--)
	        {
	            if (portions[0, endY].bounds.center.y < Picture.SCREEN_EXTENT.y)
	            {
	                break;
	            }
	        }

	        // With all ten columns and rows on screen, start 0 and end 9 give centre 5 and m 5,
	        // and ring 5 spans 0 to 9.
	        int centerX = (endX + startX) / 2 + 1;
	        int centerY = (endY + startY) / 2 + 1;

	        //determine number of moves m
	        int m = centerY - startY;
	        m += m < Picture.PORTION_DIVS / 2 ? 1 : 0;

			float speed = 0.1f / m;

	        while (m > 0)
	        {
	            indexes = Shape.SquareReverse(centerX, centerY, Picture.PORTION_DIVS, Picture.PORTION_DIVS, m);

	            for (int j = 0; j < indexes.Count; j++)
	            {
					content.GetChild(indexes[j].x*Picture.PORTION_DIVS + indexes[j].y).gameObject.SetActive(false);

	                if (j % 2 == 0)
	                    yield return new WaitForSeconds(speed);
	            }
	                
	            m--;
	        }
		}
	
    	action(true);
	}

    public static IEnumerator BoxRandom(Action<int, int> actionCore, Action<bool> actionEnd)
    {        
    	for(int row = 0; row < Picture.PORTION_DIVS;row++)
    	{
    		for(int col = 0; col < Picture.PORTION_DIVS;col++)
    		{
    			portionList.Add(new Vector2Int(row,col));
    		}
    	}

    	int count = 0;

    	// Frame waits thin out on big grids: over 199 cells wait every 6th cell, over 99 every
    	// 3rd, so 225 cells yield 38 times.
    	int div = portionList.Count > 199 ? 6 : portionList.Count > 99 ? 3 : 1;

        while (portionList.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, portionList.Count);

            actionCore(portionList[random].x,portionList[random].y);

            portionList.RemoveAt(random);
           	if(count++ % div == 0)
            	yield return new WaitForEndOfFrame();
        }

        actionEnd(true);
    }	
}
