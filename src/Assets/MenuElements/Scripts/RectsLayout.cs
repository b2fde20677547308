/*
 * Lays out count equal rects in rows that fill the area width, each centered on the area, stepping
 * down from area.Top - vSpace; if none fits, entries stay default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class RectsLayout {
	public static WorldRect[] MakeDefaultLayout( WorldRect area, int count, Vector2 size, float hSpace, float vSpace ) {
		Func<int, float> getRowWidth = ( elementsCount ) => elementsCount * size.x + hSpace * ( elementsCount - 1 );
		int index = 0;
		Func<List<WorldRect>> makeRow = () => {
			var posX = 0f;
			var list = new List<WorldRect>();
			// Width 10, rect width 3, hSpace 1: rects at 0 and 4 fit, 8 would end at 11, so the
			// row holds 2, spans 7 and starts at center - 3.5.
			while ( index < count && posX + size.x <= area.Width ) {
				var r = new WorldRect( posX, 0, size.x, size.y );
				r.Z = area.Z;
				list.Add( r );
				posX += size.x + hSpace;
				++index;
			}
			if ( list.Count > 0 ) {
				float w = getRowWidth( list.Count );
				var normX = area.Center.x - w / 2;
				list.ForEach( r => r.Left += normX );
			}
			return list;
		};

		var normY = area.Top - vSpace;

		List<WorldRect> row = null;
		int outIndex = 0;

		var rects = new WorldRect[count];
		while ( ( row = makeRow() ).Count > 0 ) {
			row.ForEach( r => {
				r.Top = normY;
				rects[outIndex++] = r;
			} );
			normY -= size.y + vSpace;
		}
		return rects;
	}
}
