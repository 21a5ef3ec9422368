/*
 * Records light states over time as per-sample tracks, one row per light, for four groups:
 * single-channel face lights, coloured face lights, room lights and back lights. rec stores each
 * light's current intensity and colour at a sample index taken from a playback time at 100 samples
 * per second. draw paints the tracks into a texture as one horizontal band per record, and save
 * and load move them to and from a binary stream. Every array uses the layout sample + light *
 * _nsamples. The light counts in main must match the counts given to the constructor for all four
 * methods to stay inside the arrays.
 */
using System;
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class record {

	/// <summary>
	/// Float arrays hold intensities and Color arrays the matching colours; each is light-major, so
	/// light y's track is the _nsamples entries starting at y * _nsamples.
	/// </summary>
	public float[] fimono;
	public float[] firgb;
	public Color[] fcrgb;
	public float[] rirgb;
	public Color[] rcrgb;
	public float[] cirgb;
	public Color[] ccrgb;

	/// <summary>
	/// Sizes given to the constructor, kept so del can reallocate arrays of the same shape.
	/// </summary>
	public int _nsamples;
	public uint _nfmono;
	public uint _nfrgb;
	public uint _nrrgb;
	public uint _ncrgb;

	public record( uint nsamples,uint nfmono, uint nfrgb, uint nrrgb, uint ncrgb ) {
		_nsamples = (int)nsamples;
		_nfmono = nfmono;
		_nfrgb = nfrgb;
		_nrrgb = nrrgb;
		_ncrgb = ncrgb;
		fimono = new float[ nsamples * nfmono ];
		firgb = new float[ nsamples * nfrgb ];
		fcrgb = new Color[ nsamples * nfrgb ];
		rirgb = new float[ nsamples * nrrgb ];
		rcrgb = new Color[ nsamples * nrrgb ];
		cirgb = new float[ nsamples * ncrgb ];
		ccrgb = new Color[ nsamples * ncrgb ];
	}

	/// <summary>
	/// Clears every track by allocating fresh arrays, whose elements start at zero; code still
	/// holding the old arrays keeps the old data.
	/// </summary>
	public void del () {
		fimono = new float[ _nsamples * _nfmono ];
		firgb = new float[ _nsamples * _nfrgb ];
		fcrgb = new Color[ _nsamples * _nfrgb ];
		rirgb = new float[ _nsamples * _nrrgb ];
		rcrgb = new Color[ _nsamples * _nrrgb ];
		cirgb = new float[ _nsamples * _ncrgb ];
		ccrgb = new Color[ _nsamples * _ncrgb ];
	}

	/// <summary>
	/// Reads the layout written by save: five 32-bit counts, then each float track followed by its
	/// packed colour track. A count that differs from _nsamples or from main's current light arrays
	/// throws before any track is read, leaving the arrays unchanged.
	/// </summary>
	public void load( FileStream F, int ypos, main m ) {
		byte[] a = new byte[4];
		F.Read( a, 0, 4 );
		if( BitConverter.ToUInt32( a, 0 ) != _nsamples ) {
			throw new System.InvalidOperationException( "Samples number mismatch" );
		}
		F.Read( a, 0, 4 );
		if( BitConverter.ToUInt32( a, 0 ) != m.vfacemono.Length ) {
			throw new System.InvalidOperationException( "Face mono number mismatch" );
		}
		F.Read( a, 0, 4 );
		if( BitConverter.ToUInt32( a, 0 ) != m.vfacergb.Length ) {
			throw new System.InvalidOperationException( "Face rgb number mismatch" );
		}
		F.Read( a, 0, 4 );
		if( BitConverter.ToUInt32( a, 0 ) != m.vroom.Length ) {
			throw new System.InvalidOperationException( "Room rgb number mismatch" );
		}
		F.Read( a, 0, 4 );
		if( BitConverter.ToUInt32( a, 0 ) != m.vback.Length ) {
			throw new System.InvalidOperationException( "Back rgb number mismatch" );
		}
		// Buffers are sized from main's light counts at 4 bytes per value; BlockCopy needs the
		// destination arrays, sized by the constructor, to be at least that large.
		a = new byte[ 4 * _nsamples * m.vfacemono.Length ];
		F.Read( a, 0, a.Length );
		Buffer.BlockCopy( a, 0, fimono, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vfacergb.Length ];
		F.Read( a, 0, a.Length );
		Buffer.BlockCopy( a, 0, firgb, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vfacergb.Length ];
		F.Read( a, 0, a.Length );
		uint[] cs = new uint[ _nsamples * m.vfacergb.Length ];
		Buffer.BlockCopy( a, 0, cs, 0, a.Length );
		// Each uint unpacks with red in the low byte up to alpha in the high byte, the reverse of
		// save; e.g. 0xFF0080FF gives r 255, g 128, b 0, a 255.
		for( int i = 0 ; i < _nsamples * m.vfacergb.Length ; i++ ) {
			Color32 c = default(Color32);
			c.r = (byte)( cs[i] & 0xff );
			c.g = (byte)( ( cs[i] >>8) & 0xff );
			c.b = (byte)( ( cs[i] >>16) & 0xff );
			c.a = (byte)( ( cs[i] >>24) & 0xff );
			fcrgb[i] = c;
		}
		a = new byte[ 4 * _nsamples * m.vroom.Length ];
		F.Read( a, 0, a.Length );
		Buffer.BlockCopy( a, 0, rirgb, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vroom.Length ];
		F.Read( a, 0, a.Length );
		cs = new uint[ _nsamples * m.vroom.Length ];
		Buffer.BlockCopy( a, 0, cs, 0, a.Length );
		for( int i = 0 ; i < _nsamples * m.vroom.Length ; i++ ) {
			Color32 c = default(Color32);
			c.r = (byte)( cs[i] & 0xff );
			c.g = (byte)( ( cs[i] >>8) & 0xff );
			c.b = (byte)( ( cs[i] >>16) & 0xff );
			c.a = (byte)( ( cs[i] >>24) & 0xff );
			rcrgb[i] = c;
		}
		a = new byte[ 4 * _nsamples * m.vback.Length ];
		F.Read( a, 0, a.Length );
		Buffer.BlockCopy( a, 0, cirgb, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vback.Length ];
		F.Read( a, 0, a.Length );
		cs = new uint[ _nsamples * m.vback.Length ];
		Buffer.BlockCopy( a, 0, cs, 0, a.Length );
		for( int i = 0 ; i < _nsamples * m.vback.Length ; i++ ) {
			Color32 c = default(Color32);
			c.r = (byte)( cs[i] & 0xff );
			c.g = (byte)( ( cs[i] >>8) & 0xff );
			c.b = (byte)( ( cs[i] >>16) & 0xff );
			c.a = (byte)( ( cs[i] >>24) & 0xff );
			ccrgb[i] = c;
		}


	}

	/// <summary>
	/// Writes the header counts, then the six tracks in the order load reads them. BitConverter
	/// uses the machine's byte order, so a file only matches on a machine with the same order.
	/// </summary>
	public void save( FileStream F, int ypos, main m ) {
		byte[] a = BitConverter.GetBytes( _nsamples);
		F.Write( a, 0, 4 );
		a = BitConverter.GetBytes( m.vfacemono.Length);
		F.Write( a, 0, 4 );
		a = BitConverter.GetBytes( m.vfacergb.Length);
		F.Write( a, 0, 4 );
		a = BitConverter.GetBytes( m.vroom.Length);
		F.Write( a, 0, 4 );
		a = BitConverter.GetBytes( m.vback.Length);
		F.Write( a, 0, 4 );
		a = new byte[ 4 * _nsamples * m.vfacemono.Length ];
		Buffer.BlockCopy( fimono, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vfacergb.Length ];
		Buffer.BlockCopy( firgb, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vfacergb.Length ];
		uint[] cs = new uint[ _nsamples * m.vfacergb.Length ];
		// Converting Color to Color32 rounds each channel to a byte, so saved colours lose
		// precision compared with the in-memory Color values.
		for( int i = 0 ; i < _nsamples * m.vfacergb.Length ; i++ ) {
			Color32 c = fcrgb[i];
			cs[i] = c.r;
			cs[i] += ( (uint)c.g << 8 );
			cs[i] += ( (uint)c.b << 16 );
			cs[i] += ( (uint)c.a << 24 );
		}
		Buffer.BlockCopy( cs, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vroom.Length ];
		Buffer.BlockCopy( rirgb, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vroom.Length ];
		cs = new uint[ _nsamples * m.vroom.Length ];
		for( int i = 0 ; i < _nsamples * m.vroom.Length ; i++ ) {
			Color32 c = rcrgb[i];
			cs[i] = c.r;
			cs[i] += ( (uint)c.g << 8 );
			cs[i] += ( (uint)c.b << 16 );
			cs[i] += ( (uint)c.a << 24 );
		}
		Buffer.BlockCopy( cs, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vback.Length ];
		Buffer.BlockCopy( cirgb, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
		a = new byte[ 4 * _nsamples * m.vback.Length ];
		cs = new uint[ _nsamples * m.vback.Length ];
		for( int i = 0 ; i < _nsamples * m.vback.Length ; i++ ) {
			Color32 c = ccrgb[i];
			cs[i] = c.r;
			cs[i] += ( (uint)c.g << 8 );
			cs[i] += ( (uint)c.b << 16 );
			cs[i] += ( (uint)c.a << 24 );
		}
		Buffer.BlockCopy( cs, 0, a, 0, a.Length );
		F.Write( a, 0, a.Length );
	}

	/// <summary>
	/// Fills one column per texture pixel across the width, sampling the tracks at the matching
	/// time. The band for this record begins 20 * ypos + 20 pixels below the top edge of the
	/// texture.
	/// </summary>
	public void draw( int ypos, main m ) {
		int x = 0;
		while( x < m.rtdatas2.rect.width ) {
			// Maps column x to a sample: with 6000 samples and a 600-pixel-wide texture, x = 300
			// reads sample 3000.
			int pos = (int)( ( (float)_nsamples * (float)x ) / m.rtdatas2.rect.width );
			for( int y = 0 ; y < m.vfacemono.Length ; y++ ) {
				Color c = new Color( 0.5f, 0.5f, 0.0f, 1.0f );
				float a = fimono[ pos + y * _nsamples ];
				c.a = a;
				if( a > 0.0f ) {
					// y/2 is integer division, so lights 0 and 1 share a row and the later one
					// wins; zero intensity leaves the pixel as it was.
					m.renderdatas2.SetPixel( x, (int)(m.rtdatas2.rect.height - 20*ypos - 20.0f + ((float)(y/2)) ), c );
				}
			}
			for( int y = 0 ; y < m.vfacergb.Length ; y++ ) {
				Color c = fcrgb[ pos + y * _nsamples ];
				float a = firgb[ pos + y * _nsamples ];
				c.a = a;
				if( a > 0.0f ) {
					// Offsets of 2, 6 and 11 rows stack the face colour, room and back groups
					// above the mono rows inside the 20-pixel band.
					m.renderdatas2.SetPixel( x, (int)(m.rtdatas2.rect.height - 20*ypos - 20.0f + 2.0f + ((float)(y/2)) ), c );
				}
			}
			for( int y = 0 ; y < m.vroom.Length ; y++ ) {
				Color c = rcrgb[ pos + y * _nsamples ];
				float a = rirgb[ pos + y * _nsamples ];
				c.a = a;
				if( a > 0.0f ) {
					m.renderdatas2.SetPixel( x, (int)(m.rtdatas2.rect.height - 20*ypos - 20.0f + 6.0f + ((float)(y/2)) ), c );
				}
			}
			for( int y = 0 ; y < m.vback.Length ; y++ ) {
				Color c = ccrgb[ pos + y * _nsamples ];
				float a = cirgb[ pos + y * _nsamples ];
				c.a = a;
				if( a > 0.0f ) {
					m.renderdatas2.SetPixel( x, (int)(m.rtdatas2.rect.height - 20*ypos - 20.0f + 11.0f + ((float)(y/2)) ), c );
				}
			}
			x++;
		}
		// One Apply after all SetPixel calls uploads the finished texture in a single step.
		m.renderdatas2.Apply();
	}

	/// <summary>
	/// Samples every light once at the current time; a sample index of _nsamples or more spills
	/// into the next light's track, or past the array for the last light.
	/// </summary>
	public void rec( int ypos, main m ) {
		for( int y = 0 ; y < m.vfacemono.Length ; y++ ) {
			// Mono samples are indexed from m.AS.time while the other groups use m.playingpos;
			// both are scaled by 100, so 2.345 seconds gives sample 234, or 6234 for light 1 with
			// 6000 samples.
			fimono[ (int)( m.AS.time * 100.0f ) + y * _nsamples ] = m.vfacemono[y].intensityGlobal;
		}
		for( int y = 0 ; y < m.vfacergb.Length ; y++ ) {
			firgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vfacergb[y].intensityGlobal;
			fcrgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vfacergb[y].color;
		}
		for( int y = 0 ; y < m.vroom.Length ; y++ ) {
			rirgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vroom[y].intensityGlobal;
			rcrgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vroom[y].color;
		}
		for( int y = 0 ; y < m.vback.Length ; y++ ) {
			cirgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vback[y].intensityGlobal;
			ccrgb[ (int)( m.playingpos * 100.0f ) + y * _nsamples ] = m.vback[y].color;
		}
	}


}
