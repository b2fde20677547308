/*
 * Generates textures from per-pixel values: a square radial falloff and a one-row gradient, each
 * colored by a caller-supplied function.
 */
using System;
using UnityEngine;

namespace Tools {
	public static class TextureGenerator {
		/// <summary>
		/// Maps pixel centers to -1..1 and passes 1 minus squared distance, floored at 0,
		/// row-major: for sz 4, pixel (1,1) at (-0.25,-0.25) gets 0.875.
		/// </summary>
		public static void ProcessRadialAttenuation( int sz, Action<int, float> func ) {
			var f1 = (float) sz;
			var a1 = 1.0f;
			for ( int v = 0; v < sz; ++v ) {
				var ff = ( 2 * v + 1 ) / f1 - 1.0f;
				for ( int u = 0; u < sz; ++u ) {
					var f = ( 2 * u + 1 ) / f1 - 1.0f;
					var i = ( f * f + ff * ff ) * a1;
					if ( i > 1.0f )
						i = 1.0f;
					var sub = 1.0f - i;
					var pixelIndex = u + v * sz;
					func( pixelIndex, sub );
				}
			}
		}

		public static Texture2D GenerateRadialTexture( int textureSize, bool mipmaps, bool isReadable, Func<float, Color> pixelFunc ) {
			var pixels = new Color[textureSize * textureSize];
			ProcessRadialAttenuation( textureSize, ( pixelIndex, attenuation ) => {
				pixels[pixelIndex] = pixelFunc( attenuation );
			} );
			var tex2D = new Texture2D( textureSize, textureSize, TextureFormat.ARGB32, mipmaps );
			tex2D.SetPixels( pixels );
			// Apply also rebuilds mipmaps, and drops the CPU copy unless isReadable is set.
			tex2D.Apply( true, !isReadable );
			return tex2D;
		}

		/// <summary>
		/// Above borderWidth main color; down to half of it, a blend to border color; below, border
		/// color fading to the edge. With 0.2, value 0.15 blends halfway and 0.05 gives alpha 0.5.
		/// </summary>
		public static Texture2D CreateRadialTextureWithBorder( int textureSize, Color mainColor, float borderWidth, Color borderColor, bool mipmaps, bool isReadable ) {
			var lerpZone = borderWidth / 2;
			return GenerateRadialTexture( textureSize, mipmaps, isReadable, attenuation => {
				if ( attenuation > borderWidth )
					return mainColor;
				else if ( attenuation >= lerpZone ) {
					var t = ( borderWidth - attenuation ) / lerpZone;
					return Color.Lerp( mainColor, borderColor, t );
				}
				else {
					var c = borderColor;
					c.a = attenuation / lerpZone;
					return c;
				}
			} );
		}

		/// <summary>
		/// No blend band: below borderWidth the border color, alpha rising from 0 at the edge.
		/// </summary>
		public static Texture2D CreateRadialTextureWithSharpBorder( int textureSize, Color mainColor, float borderWidth, Color borderColor, bool mipmaps, bool isReadable ) {
			var lerpZone = borderWidth / 2;
			return GenerateRadialTexture( textureSize, mipmaps, isReadable, attenuation => {
				if ( attenuation > borderWidth )
					return mainColor;
				else {
					var c = borderColor;
					c.a = attenuation / lerpZone;
					return c;
				}
			} );
		}

		public static Texture2D CreateRadialTextureWithBorder( int textureSize, float borderWidth ) {
			return CreateRadialTextureWithBorder( textureSize, Color.white, borderWidth, Color.black, true, false );
		}

		public static void ProcessLinear( int sz, Action<int, float> func ) {
			// Values run from 0 at the first pixel to 1 at the last, both included.
			var sz1 = sz - 1;
			for ( int oi = 0; oi < sz; ++oi ) {
				func( oi, oi / (float) ( sz1 ) );
			}
		}

		public static Texture2D GenerateLinearTexture( int textureSize, bool mipmaps, bool isReadable, Func<float, Color> pixelFunc ) {
			var pixels = new Color[textureSize];
			ProcessLinear( textureSize, ( pixelIndex, attenuation ) => {
				pixels[pixelIndex] = pixelFunc( attenuation );
			} );
			var tex2D = new Texture2D( textureSize, 1, TextureFormat.ARGB32, mipmaps );
			// Clamp stops sampling past either end from wrapping to the other.
			tex2D.wrapMode = TextureWrapMode.Clamp;
			tex2D.SetPixels( pixels );
			tex2D.Apply( true, !isReadable );
			return tex2D;
		}
	}
}
