using UnityEngine;

/// <summary>
/// Wu anti-aliased line drawing on an integer grid, with one callback per pixel.
/// </summary>
public static class LineDrawing
{
	public interface ITexDrawer
	{
		void DrawPixel(int X0, int Y0, int intensity);
	}
	
	/// <summary>
	/// The passed intensity is BaseColor plus a weight in 0..NumLevels-1. NumLevels is expected to
	/// be 2^IntensityBits so the shift and mask agree.
	/// </summary>
	static public void DrawWuLine(
		ITexDrawer tex,
		int X0, int Y0, int X1, int Y1, 
		short BaseColor, short NumLevels, ushort IntensityBits) 
	{		

		/* Make sure the line runs top to bottom */
		if (Y0 > Y1) { int Temp = Y0; Y0 = Y1; Y1 = Temp; Temp = X0; X0 = X1; X1 = Temp; }
		
		// Drawn after the swap, so this is always the upper endpoint.
		tex.DrawPixel(X0, Y0, BaseColor);
		
		int DeltaY =  Y1 - Y0;
		int DeltaX =  X1 - X0;
		int XDir;
		
		/* Draw the initial pixel, which is always exactly intersected by
		   the line and so needs no weighting */
		
		if ((DeltaX = X1 - X0) >= 0) 
		{
			XDir =  1;
		}
		else 
		{
			XDir  = -1;
			DeltaX = -DeltaX; /* make DeltaX positive */
		}
		/* Special-case horizontal, vertical, and diagonal lines, which
		   require no weighting because they go right through the center of
		   every pixel */
		
		if ((DeltaY = Y1 - Y0) == 0) 
		{
			/* Horizontal line */
			while (DeltaX-- != 0) 
			{
				X0 += XDir;
				tex.DrawPixel(X0, Y0, BaseColor);
			}
			return;
		}		
		
		// DeltaY is at least 1 from here on, so the do-while loops below run at least once.
		if (DeltaX == 0) 
		{
			/* Vertical line */
			do 
			{
				Y0++;
				tex.DrawPixel(X0, Y0, BaseColor);
			} while (--DeltaY != 0);
			return;
		}

		if (DeltaX == DeltaY) 
		{
			/* Diagonal line */
			do 
			{
				X0 += XDir;
				Y0++;
				tex.DrawPixel(X0, Y0, BaseColor);
			} while (--DeltaY != 0);
			return;
		} 
		
		ushort ErrorAcc;
		ushort ErrorAdj;
		ushort ErrorAccTemp;
		
		// Example: IntensityBits 3 and NumLevels 8 give a shift of 13 and a mask of 7.
		int IntensityShift = 16 - IntensityBits;
		int WeightingMask = NumLevels - 1;
		
		/* Is this an X-major or Y-major line? */
		
		ErrorAcc = 0;  /* initialize the line error accumulator to 0 */
		
		// Equal deltas were handled as diagonal, so here one axis is strictly longer.
		if (DeltaY > DeltaX) 
		{
			/* Y-major line; calculate 16-bit fixed-point fractional part of a
			   pixel that X advances each time Y advances 1 pixel, truncating the
			   result so that we won't overrun the endpoint along the X axis */
			ErrorAdj = (ushort) (((uint)(DeltaX) << 16) / (uint)DeltaY);
						/* Line is not horizontal, diagonal, or vertical */
			while (--DeltaY != 0) 
			{
				ErrorAccTemp = ErrorAcc;   /* remember current accumulated error */
				ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
				if (ErrorAcc <= ErrorAccTemp) {
					/* The error accumulator turned over, so advance the X coord */
					X0 += XDir;
				}
				Y0++; /* Y-major, so always advance Y */
				/* The IntensityBits most significant bits of ErrorAcc give us the
				   intensity weighting for this pixel, and the complement of the
				   weighting for the paired pixel */
				int ChannelWeighting = (ErrorAcc >> IntensityShift);
				// Example: ErrorAcc 0x6000 shifted by 13 gives weight 3, and the paired pixel gets
				// 3^7 = 4.
				tex.DrawPixel(X0, Y0, BaseColor + ChannelWeighting);
				// The paired pixel sits one step further along X, in the direction the line
				// travels.
				tex.DrawPixel(X0 + XDir, Y0, BaseColor + (ChannelWeighting ^ WeightingMask));
			}
			/* Draw the final pixel, which is 
			   always exactly intersected by the line 
			   and so needs no weighting */
			tex.DrawPixel(X1, Y1, BaseColor);
			return;
		}
		/* It's an X-major line; calculate 16-bit fixed-point fractional part of a
		   pixel that Y advances each time X advances 1 pixel, truncating the
		   result to avoid overrunning the endpoint along the X axis */
		ErrorAdj = (ushort) (((uint)(DeltaY) << 16) / (uint)DeltaX);
		/* Draw all pixels other than the first and last */
		while (--DeltaX != 0) 
		{
			ErrorAccTemp = ErrorAcc;   /* remember current accumulated error */
			ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
			// Compound assignment keeps ErrorAcc at 16 bits, so the sum wraps and a smaller result
			// means a carry.
			if (ErrorAcc <= ErrorAccTemp) 
			{
				/* The error accumulator turned over, so advance the Y coord */
				Y0++;
			}
			X0 += XDir; /* X-major, so always advance X */
			/* The IntensityBits most significant bits of ErrorAcc give us the
			   intensity weighting for this pixel, and the complement of the
			   weighting for the paired pixel */

			int ChannelWeighting = (ErrorAcc >> IntensityShift);
			tex.DrawPixel(X0, Y0, BaseColor + ChannelWeighting);
			// The paired pixel is on the next row, since Y only ever grows here.
			tex.DrawPixel(X0, Y0 + 1,
			                 BaseColor + (ChannelWeighting ^ WeightingMask));
		}
		/* Draw the final pixel, which is 
		   always exactly intersected by the line 
		   and so needs no weighting */
		tex.DrawPixel(X1, Y1, BaseColor);
	}
}
